/*
 * A ScriptableObject describing one language: its key and display name, phrases, fonts with a
 * separate default font under a fixed key, text parsers, and whether it ships in the final build.
 */
using System;
using System.Collections.Generic;
using MiteZa.Core.Localization.Parsers;
using TMPro;
using UnityEngine;

namespace MiteZa.Core.Localization
{
	public class LocalizationObject : ScriptableObject
	{
		public const string DefaultFontKey = "_default";
		
		public string languageKey;
		public string displayName;

		[Space(10), Header("Data")]
		[SerializeField] private LocalizationFont defaultFont = new (){key = DefaultFontKey};

		public List<LocalizationPhase> phases = new List<LocalizationPhase>();

		public List<LocalizationFont> fonts = new List<LocalizationFont>();

		/// <summary>
		/// Excludes GenderParser and FuncParser from the parsers that can be placed in this list.
		/// </summary>
		[BannedTypes(true, typeof(GenderParser), typeof(FuncParser))]
		public PolymorphList<IStringParser> parsers = new PolymorphList<IStringParser>();

		public LocalizationFont DefaultFont => defaultFont;

		public bool usedInFinalBuild = true;
	}

	[Serializable]
	public class LocalizationPhase
	{
		public string key;
		
		public string phase;
	}
	
	[Serializable]
	public class LocalizationFont
	{
		public string key;
			
		public TMP_FontAsset fontAsset;
	}
}
