/*
 * Serializable key holders that look up a translation or a font through the global
 * LocalizationModule at call time, so each result follows the currently selected language.
 */
using MiteZa.GameModules;
using TMPro;
using UnityEngine;

namespace MiteZa.Core.Localization
{
	[System.Serializable]
	public class LocalizedField
	{
		public string key;
		
		public string GetTranslation()
		{
			return GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().GetTranslation(key);
		}
	}

	[System.Serializable]
	public class LocalizedFont
	{
		public string key;

		public TMP_FontAsset GetFont()
		{
			// Throws if neither this key nor the default font is available in the current
			// language.
			return GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().GetFont(key);
		}
	}
}
