/*
 * Fills a TextMeshPro component with a format string whose placeholders are replaced by
 * translations of a list of localization keys, and applies the current language's font. The key
 * list starts from the serialized fields in Awake and can be added to or replaced at runtime. Each
 * change and each language update rebuilds the text. FormattingArray hands the translated strings
 * to the FormatText extension by index.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TMPro;
using UnityEngine;

namespace MiteZa.Core.Localization
{
	public class FormattedLocalizedText : MonoBehaviour
	{
		[SerializeField] private LocalizedFont localizedFont;
		[SerializeField] private string formatting;
		[SerializeField] private TMP_Text textComponent;
		[SerializeField, Tooltip("Predefined localized fields")] private LocalizedField[] localizedFields;
		
		private List<string> _localizedFieldsKeys;
		
		public TMP_Text TextComponent => textComponent;

		private void Awake()
		{
			ResetLocalizedFields();
		}

		private void OnEnable()
		{
			// "is null" skips Unity's overloaded null check, so this only fills a field that was
			// never assigned, not one that points to a destroyed component.
			if (textComponent is null)
				textComponent = GetComponent<TMP_Text>();
			GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().OnLanguageUpdated += UpdateText;
			UpdateText();
		}

		private void OnDisable()
		{
			// Unlike OnEnable, unsubscribing allows for the module being absent.
			if (GameModulesHandler.GlobalModules.TryGetModule(out LocalizationModule localizationModule))
			{
				localizationModule.OnLanguageUpdated -= UpdateText;
			}
		}
		
		public void AddLocalizedFields(params string[] argLocalizedFieldsKeys)
		{
			// Null or empty input adds nothing, but the text is still refreshed.
			if (!argLocalizedFieldsKeys.IsNullOrEmpty())
			{
				if (_localizedFieldsKeys == null)
					_localizedFieldsKeys = new List<string>(argLocalizedFieldsKeys);
				else
					_localizedFieldsKeys.AddRange(argLocalizedFieldsKeys);
			}
				
			UpdateText();
		}

		public void ReplaceLocalizedFields(params string[] argLocalizedFieldKeys)
		{
			// A null or empty argument clears the keys, and UpdateText then blanks the text.
			_localizedFieldsKeys = argLocalizedFieldKeys.IsNullOrEmpty() ? null : new List<string>(argLocalizedFieldKeys);
			UpdateText();
		}

		public void ResetLocalizedFields()
		{
			// Only resets the key list without refreshing the text. Outside Awake, the text
			// changes on the next enable, language update or field call.
			_localizedFieldsKeys = localizedFields.IsNullOrEmpty() ? null : new List<string>(localizedFields.Select((lf)=>lf.key));
		}

		private void UpdateText()
		{
			if (_localizedFieldsKeys.IsNullOrEmpty())
			{
				// With no keys the text is cleared and the font is left as it was.
				textComponent.text = string.Empty;
				return;
			}
			
			var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
			// Missing keys come back from GetTranslation as red key names, so the array holds
			// exactly one entry per key, in list order.
			var e = _localizedFieldsKeys.Select(x=>localizationModule.GetTranslation(x)).ToArray();
			textComponent.text = formatting.FormatText(new FormattingArray{array = e});
			var font = localizedFont.GetFont();
			textComponent.font = font;
			textComponent.fontMaterial = font.material;
		}
	}

	/// <summary>
	/// Implementation of <see cref="IStringFormatting"/> interface that uses array of objects as a holder of formats.
	/// </summary>
	public struct FormattingArray : IStringFormatting
	{
		public object[] array;
		/// <summary>
		/// Returns the element count, not the highest index: for three strings it is 3, and the
		/// valid indexes are 0 to 2.
		/// </summary>
		public int MaxFormattingIndex => array.Length;

		public object GetFormat(int argFormatIndex)
		{
			return array[argFormatIndex];
		}
	}
}
