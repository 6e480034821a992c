/*
 * Shows one localized phrase in a TextMeshPro component, optionally filled with string.Format
 * arguments and passed through the current language's parsers. The text is rebuilt on enable, on
 * each language change and whenever the key, field or arguments are set. It goes through an
 * ITextSetter on the same object when there is one. After writing, it applies the language font
 * and rebuilds layouts up to the nearest Canvas. CodexManipulatedText tells the enclosing codex
 * page widget after each of its updates.
 */
using System;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TMPro;
using UnityEngine;

namespace MiteZa.Core.Localization
{
	public class LocalizedText : MonoBehaviour
	{
		[SerializeField] private LocalizedFont localizedFont;
		[SerializeField] private LocalizedField localizedField;
		[SerializeField] private TMP_Text textComponent;

		private object[] _formatting;
		[HideInInspector] public string additionalText;

		[NonSerialized] public global::TrustYourDoctor.TextSystem.ITextSetter textSetter;

		public TMP_Text TextComponent => textComponent;

		private void Awake()
		{
			if (textComponent is null)
				textComponent = GetComponent<TMP_Text>();
			// textSetter stays null when no such component is present, and SetText then writes to
			// the text component directly.
			TryGetComponent(out textSetter);
		}

		private void OnEnable()
		{
			GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().OnLanguageUpdated += UpdateText;
			UpdateText();
		}

		private void OnDisable()
		{
			if (GameModulesHandler.GlobalModules.TryGetModule(out LocalizationModule localizationModule))
			{
				localizationModule.OnLanguageUpdated -= UpdateText;
			}
		}

		/// <summary>
		/// Keeps the current key and changes only the arguments: SetFormatting(3) turns a phrase
		/// "{0} left" into "3 left".
		/// </summary>
		public void SetFormatting(params object[] argFormatting)
		{
			_formatting = argFormatting;
			UpdateText();
		}

		public void SetField(LocalizedField argField, params object[] argFormatting)
		{
			_formatting = argFormatting;
			localizedField = argField;
			UpdateText();
		}

		public void SetKey(string argKey, params object[] argFormatting)
		{
			_formatting = argFormatting;
			localizedField = new LocalizedField { key = argKey };
			UpdateText();
		}

		private void UpdateText()
		{
			if (!textComponent)
			{
				return;
			}

			// An empty or whitespace key blanks the text and leaves the font unchanged.
			if (localizedField == null || string.IsNullOrWhiteSpace(localizedField.key))
			{
				SetText(string.Empty);
				return;
			}

			var parsers = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().LanguageParsers();
			// Without arguments the raw translation is parsed, so braces in the phrase are not
			// read as placeholders. With arguments, string.Format runs first and throws
			// FormatException if the phrase refers to more arguments than were given.
			var text = _formatting.IsNullOrEmpty() ?
				localizedField.GetTranslation().UseParser(parsers) :
				string.Format(localizedField.GetTranslation(), _formatting).UseParser(parsers);
			SetText(text);
			var font = localizedFont.GetFont();
			textComponent.font = font;
			textComponent.fontMaterial = font.material;

			var textComponentRectTransform = textComponent.rectTransform;
			// Climbs one parent at a time and rebuilds each layout once, so enclosing groups
			// resize around the new text.
			while (textComponentRectTransform)
			{
				LayoutExtensions.LayoutRebuildNTimes(textComponentRectTransform, 1);

				if (textComponentRectTransform.parent && !textComponentRectTransform.parent.GetComponent<Canvas>())
					textComponentRectTransform = textComponentRectTransform.parent.GetComponent<RectTransform>();
				else
				{
					// Reached at the transform directly under a Canvas, at a root, or at a parent
					// without a RectTransform. That level is rebuilt three more times and the walk
					// ends.
					LayoutExtensions.LayoutRebuildNTimes(textComponentRectTransform, 3);
					break;
				}
			}
		}

		private void SetText(string text)
		{
			if (textSetter != null)
			{
				textSetter.SetText(text);
			}
			else
			{
				textComponent.text = text;
			}
		}
		
		
	}

	public class CodexManipulatedText : global::TrustYourDoctor.TextSystem.ManipulatedText
	{
		protected override void UpdateText()
		{
			// Runs the base update first so the widget sees the new text.
			base.UpdateText();
			// GetComponentInParent also checks this object itself. Without a widget, nothing more
			// happens.
			var codexPageWidget = GetComponentInParent<global::TrustYourDoctor.Runtime.UI.CodexPageWidgets.CodexPageWidget>();
			if (codexPageWidget)
				codexPageWidget.OnUpdate();
		}
	}
}
