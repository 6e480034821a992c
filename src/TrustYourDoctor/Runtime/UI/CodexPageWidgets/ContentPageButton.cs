using com.MiteZa.Misc;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TMPro;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
    /// <summary>
    /// Pooled line of the contents page: the title and number of one dynamic page, with its
    /// bookmark icon. Clicking it turns the codex to that page.
    /// </summary>
    public class ContentPageButton : MonoBehaviour, IPoolItem<ContentPageButton>
    {
        [SerializeField] private Button button;
        [SerializeField] private LocalizedText title;
        [SerializeField] private TMP_Text pageNumberText;
        [SerializeField] private TMP_Text bookmarkIconText;

        private string bookmarkIcon = string.Empty;

        public int Page { get; private set; }
        public Pool<ContentPageButton> Pool { get; set; }

        private void Awake()
        {
            button.onClick.AddListener(OnClick);
        }

        public void Release()
        {
            Pool.Release(this);
        }

        public void SetPage(CodexPageInfo argPage, bool argIsHighlight)
        {
            Page = argPage.pageContext.Page;
            title.SetKey(argPage.pageContext.Key);
            pageNumberText.text = (Page + 1).ToString();
            UpdateBookmark(argIsHighlight);
        }

        /// <summary>
        /// An empty icon clears the bookmark of this page.
        /// </summary>
        public void SetBookmarkIcon(string argIcon)
        {
            bookmarkIcon = argIcon ?? string.Empty;
            bookmarkIconText.text = string.IsNullOrEmpty(bookmarkIcon) ? string.Empty : $"<sprite name=\"{bookmarkIcon}\">";
        }

        /// <summary>
        /// The icon shows only while bookmarks are highlighted and the page has one.
        /// </summary>
        public void UpdateBookmark(bool argIsHighlight)
        {
            bookmarkIconText.gameObject.SetActive(argIsHighlight && !string.IsNullOrEmpty(bookmarkIcon));
        }

        private void OnClick()
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokeBookmarkClicked(Page);
        }
    }
}
