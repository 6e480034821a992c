/*
 * Base codex page widget. When its context arrives it shifts and mirrors the page by page parity,
 * fills in the page number and announces the page on the codex event bus. Subclasses and callers
 * request another announcement through OnUpdate, which sets a flag that LateUpdate consumes once,
 * so several requests in one frame produce one event. Focus and UnFocus ignore repeated calls
 * before running the overridable hooks.
 */
using MiteZa.Extensions;
using MiteZa.Core.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Runtime.EventsBus;

namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
    public class CodexPageWidget : Widget
    {
        [Header("Page base fields")]
        public TMP_Text pageIndexText;
        public Image paperImage;
        [SerializeField] private RectTransform contentTransform;
        
        private const float ShiftPaperAmount = 35f;
        private CodexPageInfo.PageContext _pageContext;
        private bool updateRequired;
        private bool focused;

        protected bool IsFocused => focused;

        protected override void OnContextSet()
        {
            // The context is expected to be a CodexPageInfo.PageContext; every later member reads
            // page and key from it.
            _pageContext = ContextObject as CodexPageInfo.PageContext;
            Debug.Log($"Page context {_pageContext.Key}, {_pageContext.Page} on the widge {key}");

            // Shift the paper image
            if (contentTransform)
            {
                // Page parity picks the shift direction: an odd page gives 1*2-1 = 1 (right), an
                // even page gives 0*2-1 = -1 (left), moving content by 35 units. The shift is
                // added to the current position, so each context set moves the content again.
                var mult = _pageContext.Page % 2 * 2 - 1;
                contentTransform.anchoredPosition += mult * ShiftPaperAmount * Vector2.right;
            }
            
            // A hack because of ugly page implementation
            this.DoAfterTime(0.1f, () =>
            {
                // Set about 0.1 seconds later, so LateUpdate announces the page once more after
                // that delay.
                updateRequired = true;
            });

            UpdateUI();
        }

        protected virtual void UpdateUI()
        {
            // Mirrors the paper image depending on the page. Right and left pages are mirrored
            var mult = _pageContext.Page % 2 == 0 ? -1 : 1;
            // Page numbers are shown one-based, so page 0 displays 1.
            pageIndexText.text = (_pageContext.Page + 1).ToString();
            paperImage.rectTransform.localScale = new Vector3(mult, 1, 1);
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokePageUpdated(_pageContext.Page);
        }

        private void LateUpdate()
        {
            if (!updateRequired) return;
            // TryGetModule tolerates a missing event module, and the flag is cleared either way.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out EventGameModule evetsModule))
            {
                evetsModule.CodexBookEventBus.InvokePageUpdated(_pageContext.Page);
            }

            updateRequired = false;  
        }

        public void OnUpdate()
        {
            updateRequired = true;
        }

        public void Focus()
        {
            // Returns early when already focused, so OnFocus runs once per focus change.
            if (focused) return;
            focused = true;
            Debug.Log("Focused page " + _pageContext.Key);
            OnFocus();
        }

        protected virtual void OnFocus()
        {
            
        }

        public void UnFocus()
        {
            // Returns early when not focused, so OnUnfocus runs once per unfocus.
            if (!focused) return;
            focused = false;
            Debug.Log("Unfocused page " + _pageContext.Key);
            OnUnfocus();
        }

        protected virtual void OnUnfocus()
        {
            
        }
        
    }
}
