/*
 * Displays a newspaper issue: its number, an in-game date, the current weather, and articles
 * routed by key to matching serialized fields. Each ArticleField subclass pairs a key with one UI
 * element and fills it only from an article of its own kind, text or image. The widget needs a
 * NewsInfo context and builds all of its UI when that context is set. While active it listens to
 * the close button and the popup Close input, and it clears the cursor stack on both activation
 * and deactivation. Closing goes through the newspaper game module.
 */
using System;
using MiteZa.Core.GameCursor;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Newspaper;
using TrustYourDoctor.Core.GameVariables;
using UnityEngine;
using UnityEngine.UI;
using PolymorphList = global::PolymorphList<TrustYourDoctor.Runtime.UI.ArticleField>;
using TrustYourDoctor.Runtime.Weather;

namespace TrustYourDoctor.Runtime.UI
{
    [Serializable]
    public abstract class ArticleField
    {
        /// <summary>
        /// Compared with NewsArticle.key in UpdateUI to choose which field receives an article.
        /// </summary>
        public string key;
        public abstract void SetArticle(NewsArticle article);
    }
    [Serializable]
    public class TextArticleField : ArticleField
    {
        [SerializeField]
        private LocalizedText text;
        public override void SetArticle(NewsArticle article)
        {
            // An article of another type leaves this field unchanged.
            if (article is TextArticle textArticle) text.SetField(textArticle.text);
        }
    }
    [Serializable]
    public class ImageArticleField : ArticleField
    {
        [SerializeField]
        private Image image;
        public override void SetArticle(NewsArticle article)
        {
            if (article is ImageArticle imageArticle) image.sprite = imageArticle.image;
        }
    }
    public class NewspaperWidget : Widget
    {
        /// <summary>
        /// Fields are looked up by key, so each article key is expected to match one entry here.
        /// </summary>
        public PolymorphList articleFields = new PolymorphList();
        [SerializeField]
        private LocalizedText issueText;
        [SerializeField]
        private TMP_Text dateText;
        [SerializeField]
        private Button closeButton;
        
        [SerializeField]
        private Image weatherImage;
        [SerializeField]
        private LocalizedText weatherText;

        private NewsInfo _context;
        protected override void OnContextSet()
        {
            // Any other context type throws, before any UI is touched.
            if (ContextObject is not NewsInfo localContext)
            {
                throw new Exception(string.Format("Context of {0} must be {1}", nameof(NewspaperWidget), typeof(NewsInfo)));
            }
            _context = localContext;
            UpdateUI();
        }
        protected override void OnActivate()
        {
            base.OnActivate();
            closeButton.onClick.AddListener(Close);
            GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.PopupInput.Close.performed += OnCloseKeyClicked;
            // Clears any cursors pushed by hovered elements behind the newspaper.
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().ClearCursorStack();
        }
        private void OnCloseKeyClicked(UnityEngine.InputSystem.InputAction.CallbackContext argContext)
        {
            Close();
        }
        protected override void OnDeactivate()
        {
            closeButton.onClick.RemoveListener(Close);
            // TryGetModule lets teardown go on when the input module is already gone.
            if (GameModulesHandler.GlobalModules.TryGetModule<InputModule>(out InputModule inputModule))
            inputModule.InputActions.PopupInput.Close.performed -= OnCloseKeyClicked;
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().ClearCursorStack();
        }
        private void UpdateUI()
        {
            issueText.SetFormatting(_context.newsNumber);
            UpdateDateText();
            SetWeatherInfo();
            foreach (NewsArticle article in _context._articles)
            {
                // If two fields share a key, only the first one in the list receives the article.
                articleFields.FirstOrDefault(x => x.key == article.key).SetArticle(article);
            }
        }
        private void UpdateDateText()
        {
            int currentDay = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            // Day 1 maps to StoryStartDate itself, so day 5 is four days after it.
            DateTime date = GlobalGameVariablesModule.StoryStartDate.AddDays(currentDay - 1);
            string monthName = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(date.Month);
            // Invariant-culture names are used as translation keys under "Calendar/", so they stay
            // the same in every language. AbbreviatedDayNames is indexed by DayOfWeek, with Sunday
            // at 0.
            string[] dayNames = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames;
            LocalizationModule localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            string localizedDayName = localizationModule.GetTranslation("Calendar/" + dayNames[(int)date.DayOfWeek]);
            string localizedMonthName = localizationModule.GetTranslation("Calendar/" + monthName);
            StringBuilder stringBuilder = new();
            stringBuilder.Append(localizedDayName);
            stringBuilder.Append(", ");
            // The translated month is used as a format pattern, and its {0} receives the day with
            // a leading space; a pattern "March{0}" with day 14 gives "March 14".
            stringBuilder.Append(string.Format(localizedMonthName, " " + date.Day));
            stringBuilder.Append(", ");
            stringBuilder.Append(date.Year);
            dateText.text = stringBuilder.ToString();
        }
        private void SetWeatherInfo()
        {
            WeatherInfo info = GameModulesHandler.GameModules.GetModule<WeatherModule>().CurrentWeatherInfo;
            weatherImage.sprite = info.weatherIcon;
            weatherText.SetField(info.weatherTitle);
        }
        private void Close()
        {
            // Removes every listener on the button, including any added elsewhere, before asking
            // the module to close.
            closeButton.onClick.RemoveAllListeners();
            GameModulesHandler.GameModules.GetModule<NewspaperGameModule>().CloseNewspaper();
        }
    }
}
