/*
 * Holds the single active text manipulator and its difficulty, and scrambles the start of text in
 * the manipulator's category. ManipulatedText instances redraw on the added and removed events.
 */
using System;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.TextSystem
{
	public class TextModule : GameModule
	{
		public event Action OnTextManipulatorAdded;
		public event Action OnTextManipulatorRemoved;

		private ManipulatorTextEffect _textManipulator;

		private float difficulty;

		public void SetTextEffect(ManipulatorTextEffect effect, float difficulty)
		{
			// A null effect clears the manipulator without raising either event and leaves
			// difficulty as it was.
			if (effect == null)
			{
				_textManipulator = null;
				return;
			}

			_textManipulator = effect;

			this.difficulty = difficulty;

			OnTextManipulatorAdded?.Invoke();
		}

		public void ResetTextEffect()
		{
			_textManipulator = null;
			OnTextManipulatorRemoved?.Invoke();
		}

		public string GetText(ManipulatedText argText)
		{
			if (_textManipulator?.TextAffectCategory != argText.textAffectCategory)
			{
				return argText.Text;
			}

			return GetText(argText.Text);
		}

		private string GetText(string argText)
		{
			if (string.IsNullOrWhiteSpace(argText))
			{
				return argText;
			}

			// Example: difficulty 0.5 on an 11-character string gives 5.5, cut to 5, so the first
			// 5 characters are shuffled and the other 6 appended unchanged. A difficulty of 1 or
			// more shuffles the whole string.
			int charCount = (int) Mathf.Clamp(difficulty * argText.Length, 0, argText.Length);

			string textToShuffle = argText.Substring(0, charCount);

			if (charCount == argText.Length)
			{
				return textToShuffle.ShuffleWord();
			}

			return textToShuffle.ShuffleWord() + argText.Substring(charCount, argText.Length - charCount);
		}
	}
}
