/*
 * Keeps a TextMeshPro component's font and font material matched to the current language, using
 * the serialized LocalizedFont.
 */
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TMPro;
using UnityEngine;

	public class LocalizedTextFont : MonoBehaviour
	{
        [SerializeField]
        private LocalizedFont localizedFont;
        [SerializeField]
        private TMP_Text textComponent;
		

        private void OnEnable()
        {
            if(textComponent == null)
                textComponent = GetComponent<TMP_Text>();

            // Subscribing here and unsubscribing in OnDisable means a disabled object ignores
            // language changes and picks up the current font when it is re-enabled.
            GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().OnLanguageUpdated +=
                UpdateFont;
            UpdateFont();
        }

        private void OnDisable()
        {
            // TryGetModule is used because the module may already be gone during shutdown.
            if (GameModulesHandler.GlobalModules.TryGetModule(out LocalizationModule localizationModule))
            {
                localizationModule.OnLanguageUpdated -= UpdateFont;
            }
        }

        private void UpdateFont()
        {
            TMP_FontAsset fontAsset = localizedFont.GetFont();
            textComponent.font = fontAsset;
            textComponent.fontMaterial = fontAsset.material;
        }
	}
