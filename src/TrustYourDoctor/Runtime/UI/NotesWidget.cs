/*
 * A popup that shows one or more localized notes, joined by newlines, over a background image, and
 * calls a completion callback when deactivated. Its context gives the note keys, an optional
 * background sprite and the callback; without a sprite, the one set on the prefab, captured in
 * Awake, is used. While active it listens to the close button and the popup Close input and
 * switches to the popup input profile, restoring the previous profile on deactivate. The first
 * context set also subscribes UpdateText to language updates, and deactivation removes that
 * subscription.
 */
using System;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TMPro;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.InputSystem;
using UnityEngine;
using UnityEngine.UI;
using MiteZa.Core.GameCursor;

namespace TrustYourDoctor.Runtime.UI
{
    public class NotesWidget : Widget
    {
        /// <summary>
        /// Data passed as ContextObject; joinedNotes must not be null, because UpdateText reads its
        /// Length.
        /// </summary>
        public class Context
        {
            public Sprite backgroundSprite;
            public LocalizedField[] joinedNotes;
            public Action onComplete;
        }
        [SerializeField]
        private TextMeshProUGUI localizedText;
        [SerializeField]
        private Button close;
        [SerializeField]
        private Image background;
        private Sprite defSprite;
        /// <summary>
        /// Set after the first OnContextSet, so the language subscription is only added from that
        /// first call.
        /// </summary>
        private bool initd;
        private Context context;
        private void Awake()
        {
            defSprite = background.sprite;
        }
        protected override void OnContextSet()
        {
            base.OnContextSet();
            // A missing context or one of another type throws a NullReferenceException through
            // throw null.
            if (ContextObject is not Context localContext) throw null;
            context = localContext;
            UpdateText();
            // Unity's object truth test sends both a null and a destroyed sprite to the default.
            background.sprite = localContext.backgroundSprite ? localContext.backgroundSprite : defSprite;
            if (initd) return;
            initd = true;
            GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().OnLanguageUpdated += 
                                                                            UpdateText;
        }
        protected override void OnActivate()
        {
            base.OnActivate();
            close.onClick.AddListener(Close);
            InputModule inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>(); 
            inputModule.InputActions.PopupInput.Close.performed += OnCloseKeyClicked;
            // The previous profile is restored in OnDeactivate through SetToPreviousInputProfile.
            inputModule.SetInputProfile<PopupInputProfile>();
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().ClearCursorStack();
        }
        private void OnCloseKeyClicked(UnityEngine.InputSystem.InputAction.CallbackContext obj)
        {
            Close();
        }
        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            if (GameModulesHandler.GlobalModules.TryGetModule<LocalizationModule>(out LocalizationModule localizationModule))
            localizationModule.OnLanguageUpdated -= UpdateText;
            if (GameModulesHandler.GlobalModules.TryGetModule<InputModule>(out InputModule inputModule))
            {
	            inputModule.InputActions.PopupInput.Close.performed -= OnCloseKeyClicked;
	            inputModule.SetToPreviousInputProfile();
            }
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().ClearCursorStack();
            // The callback runs on every deactivation, after input and cursor have been restored.
            context?.onComplete?.Invoke();
        }
        private void UpdateText()
        {
            string finalText = string.Empty;
            LocalizationModule localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            for (int i = 0; i < context.joinedNotes.Length; i++)
            {
                finalText += localizationModule.GetTranslation(context.joinedNotes[i].key);
                // A newline goes only between notes, so three notes give A\nB\nC with no trailing
                // newline.
                if (i < context.joinedNotes.Length - 1) finalText += '\n';
            }
            localizedText.text = finalText;
        }
        private void Close()
        {
            close.onClick.RemoveAllListeners();
            // Hides this widget at once through the UI module, using its own key.
            GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidgetAtOnce(key);
        }
    }
}
