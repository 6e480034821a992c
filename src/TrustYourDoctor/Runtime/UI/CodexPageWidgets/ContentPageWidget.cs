/*
 * Table-of-contents codex page that shows a button for each dynamic codex page and keeps the
 * buttons' bookmark icons and highlight in step with codex and input events. It subscribes to
 * those events while active and unsubscribes on deactivation. A newly added page triggers a full
 * rebuild of the buttons from the illness codex module, while a bookmark change patches only the
 * matching button. Each visible change calls OnUpdate so the base widget announces the page again.
 * While focused, the page is registered with UI navigation, with its first button as the starting
 * selection.
 */
using System.Linq;
using UnityEngine;
using TrustYourDoctor.Core.Illnesses;
using com.MiteZa.Misc;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.UI;
using TrustYourDoctor.Runtime.EventsBus;


namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
    /// <summary>
    /// The page generates the buttons of the content pages
    /// </summary>
    public class ContentPageWidget : CodexPageWidget, INavigationIntiator
    {
        [Header("Content Page fields")]
        [SerializeField] private Pool<ContentPageButton> contentButtonsPool;
        /// <summary>
        /// Current highlight state, passed to every button that is built or updated so new buttons
        /// match the existing ones.
        /// </summary>
        private bool isHighlight;

        protected override void OnActivate()
        {
            base.OnActivate();

            var eventsModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            var codexEvents = eventsModule.CodexBookEventBus;
            codexEvents.OnDynamicPageAdded += OnPageAdded;
            codexEvents.OnBookmarkAdded += OnBookmarkAdded;
            codexEvents.OnBookmarkRemoved += OnBookmarkRemoved;
            eventsModule.InputsEventBus.OnHighlightBookmarks += OnHighlight;
            
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            
            // Uses TryGetModule, unlike OnActivate, so deactivation still runs when the event
            // module is no longer present.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out EventGameModule evetsModule))
            {
                var codexEvents = evetsModule.CodexBookEventBus;
                codexEvents.OnDynamicPageAdded -= OnPageAdded;
                codexEvents.OnBookmarkAdded -= OnBookmarkAdded;
                codexEvents.OnBookmarkRemoved -= OnBookmarkRemoved;
                
                evetsModule.InputsEventBus.OnHighlightBookmarks -= OnHighlight;
            }
        }

        private void OnPageAdded() => UpdateUI();
        private void OnHighlight(bool argIsHighlight)
        {
            // Ignores a repeat of the current state, so buttons refresh only on a real change.
            if (argIsHighlight == isHighlight) return;
            isHighlight = argIsHighlight;
            UpdateBookmarkHighlights();
        }
        
        private void OnBookmarkRemoved(int argPage)
        {
            // Searches only the buttons currently in use; if no button shows that page, the event
            // is ignored.
            var button = contentButtonsPool.used.FirstOrDefault(b => b.Page == argPage);
            if (button)
            {
                button.SetBookmarkIcon(string.Empty);
                button.UpdateBookmark(isHighlight);
                OnUpdate();
            }
        }

        private void OnBookmarkAdded(int argPage, string argIcon)
        {
            // Same lookup as for removal; the icon is set before UpdateBookmark so the refresh
            // uses the new icon.
            var button = contentButtonsPool.used.FirstOrDefault(b => b.Page == argPage);
            if (button)
            {
                button.SetBookmarkIcon(argIcon);
                button.UpdateBookmark(isHighlight);
                OnUpdate();
            }
        }
        
        private void UpdateBookmarkHighlights()
        {
            foreach (var button in contentButtonsPool.used)
            {
                button.UpdateBookmark(isHighlight);
            }

            OnUpdate();
        }

        protected override void UpdateUI()
        {
            // Returns every button to the pool before rebuilding, so repeated calls do not stack
            // duplicate buttons.
            contentButtonsPool.ReleaseAll();
            var illnessModule = GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>();
            
            // The first three pages are static.
            for (int i = 3; i < illnessModule.codexPages.Count; i++)
            {
                // Each page from index 3 on gets one pooled button. For example, seven codex pages
                // give buttons for indices 3 to 6, and three or fewer pages give none.
                var contentButton = contentButtonsPool.GetNext();
                contentButton.gameObject.SetActive(true);
                contentButton.SetPage(illnessModule.codexPages[i], isHighlight);
            }
            
            // Base UpdateUI runs last, so the page-updated event fires after the buttons are
            // rebuilt.
            base.UpdateUI();
        }

        protected override void OnFocus()
        {
            base.OnFocus();
            var inputController = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            // Registration follows focus: it is added here and removed in OnUnfocus.
            inputController.UINavigation.RegisterNavigator(this);
        }

        protected override void OnUnfocus()
        {
            base.OnUnfocus();
            var inputController = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputController.UINavigation.UnregisterNavigator(this);
        }

        public Behaviour FirstSelectableObject
        {
            get
            {
                // After a rebuild this is the button for the first dynamic page; null when there
                // are no buttons.
                if (contentButtonsPool.used.Count > 0)
                    return contentButtonsPool.used[0];

                return null;
            }
        }
        public void OnMoveToBack()
        {
            
        }
        public void OnMoveToFront()
        {
            
        }
        
    }
}
