/*
 * Holds the language assets found under Resources/Localization, plus the phrase, font and parser
 * tables of the one language currently selected. Start only loads the language list. No phrases or
 * fonts exist until SetLanguage is called with an index into that list, which rebuilds every table
 * and raises OnLanguageUpdated so text components redraw. Lookups fall back to a visible red key
 * for a missing phrase and to the default font for a missing font.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.Localization.Parsers;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TMPro;
using UnityEngine;

namespace MiteZa.Core.Localization
{
	public class LocalizationModule : GameModule
	{
		private LocalizationObject[] languageData;
		private Dictionary<string, string> localizedPhases = new Dictionary<string, string>();
		private Dictionary<string, TMP_FontAsset> localizedFonts = new Dictionary<string, TMP_FontAsset>();
		private List<IStringParser> languageParsers = new List<IStringParser>();
		private LocalizationObject currentLanguage;

		public event Action OnLanguageUpdated;

		public string[] AllKeys => localizedPhases.Select(x => x.Key).ToArray();

		public string[] LanguageDisplayNames => languageData.Select(x => x.displayName).ToArray();

		public string CurrentLanguageKey => currentLanguage.languageKey;

		public override void Start()
		{
			LoadLanguages();
		}

		private void LoadLanguages()
		{
			languageData = Resources.LoadAll<LocalizationObject>("Localization");
			// Languages not flagged for the final build are dropped, so every index used by the
			// other methods refers to this filtered array.
			languageData = languageData.Where(l => l.usedInFinalBuild).ToArray();
		}

		public string GetTranslation(string argKey)
		{
			if (!localizedPhases.TryGetValue(argKey, out var phase))
			{
				// A missing key is returned as red italic rich text, so it shows on screen instead
				// of throwing.
				return $"<i><color=\"red\">{argKey}</color></i>";
			}

			return phase;
		}

		public TMP_FontAsset GetFont(string argKey)
		{
			// && binds tighter than ||. An entry whose asset is unassigned or destroyed is treated
			// as missing, and lookup falls through to the default key, which is returned without
			// that check.
			if (localizedFonts.TryGetValue(argKey, out var font) && font ||
			    localizedFonts.TryGetValue(LocalizationObject.DefaultFontKey, out font))
			{
				return font;
			}

			// SetLanguage always adds the default key, so this is reached when no language has
			// been set yet.
			throw new Exception("Font asset not found!");
		}

		public bool TryGetLanguageIndex(string argLanguageKey, out int languageIndex)
		{
			// Any negative index from IndexOf counts as not found.
			return (languageIndex = languageData.IndexOf(l => l.languageKey == argLanguageKey)) >= 0;
		}

		public string GetLanguageKey(int language)
		{
			return languageData[language].languageKey;
		}

		public TMP_FontAsset GetFontFromDisplayName(string displayName, LocalizedFont fontRef)
		{
			// This local hides the currentLanguage field and does not change the selected
			// language.
			var currentLanguage = languageData.FirstOrDefault(l => l.displayName == displayName);
			if (!currentLanguage)
			{
				return GetFont(fontRef.key);
			}

			// Skips entries that have the right key but no assigned asset.
			var fontAsset = currentLanguage.fonts.FirstOrDefault(lf => lf.key == fontRef.key && lf.fontAsset);
			if (fontAsset != null)
			{
				return fontAsset.fontAsset;
			}

			return currentLanguage.DefaultFont.fontAsset;
		}

		public void SetLanguage(int languageIndex)
		{
			var dataObj = languageData[languageIndex];
			currentLanguage = dataObj;
			localizedFonts.Clear();
			localizedPhases.Clear();
			languageParsers.Clear();
			// Dictionary.Add throws on a repeated key. A language asset with duplicate phrase or
			// font keys, or a font using the default key, stops SetLanguage part way, before the
			// event fires.
			foreach (var phase in dataObj.phases)
			{
				localizedPhases.Add(phase.key, phase.phase);
			}

			foreach (var font in dataObj.fonts)
			{
				localizedFonts.Add(font.key, font.fontAsset);
			}

			languageParsers = new List<IStringParser>(dataObj.parsers);
			// Adds the default font under its fixed key, which GetFont falls back to.
			localizedFonts.Add(dataObj.DefaultFont.key, dataObj.DefaultFont.fontAsset);
			OnLanguageUpdated?.Invoke();
		}

		public IStringParser[] LanguageParsers()
		{
			return languageParsers.ToArray();
		}
	}
}
