/*
 * Sets a TextMeshPro component's font to the one matching the language display name it shows, and
 * reapplies it whenever the localization module reports a language change.
 */
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TMPro;
using UnityEngine;

	public class LanguageDisplayNameFont : MonoBehaviour
	{
        [SerializeField]
        private LocalizedFont localizedFont;
        [SerializeField]
        private TMP_Text textComponent;
		
        private void Start()
        {
            if (textComponent is null)
                textComponent = GetComponent<TMP_Text>();

			GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().OnLanguageUpdated +=
                UpdateFont;
			// Applied once at start so the font matches before any language change.
			UpdateFont();
        }

        private void OnDestroy()
        {
            // TryGetModule is used because the module may already be gone during teardown.
            if (GameModulesHandler.GlobalModules.TryGetModule(out LocalizationModule localizationModule))
            {
                localizationModule.OnLanguageUpdated -= UpdateFont;
            }
        }

        private void UpdateFont()
        {
            // The lookup runs at the end of the frame and takes the text as it stands then as the
            // display name.
            this.DoAtTheEndOfFrame(() =>
            {
                TMP_FontAsset fontAsset = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().GetFontFromDisplayName(textComponent.text, localizedFont);
                textComponent.font = fontAsset;
                textComponent.fontMaterial = fontAsset.material;
            });
        }
	}
