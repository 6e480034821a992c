/*
 * Keeps one character's dialogue entries and turns changes into events that views subscribe to:
 * added lines, button requests, clears, and view-only hide or refresh signals. Static helpers
 * scale text timings and split long lines into shorter entries at commas.
 */
using System;
using System.Collections.Generic;
using TrustYourDoctor.Core.Settings;
using MiteZa.Core.Localization;

namespace TrustYourDoctor.Core.Dialogues
{
    /// <summary>
    /// Class that controls the dialogues a character has. Invokes Action events that other classes can use to know when to
    /// set off for example, a dialogue sound or anything
    /// </summary>
    public class DialogueModel
    {
        /// <summary>
        /// Always uses the Normal speed, so every timing below is scaled by 0.8.
        /// </summary>
        public static float DialogueTimeMultiplier()
        {
            return DialogueSpeedToTimeMultiplier(DialogueSpeed.Normal);
        }

        /// <summary>
        /// Slow gives 1.2, Normal 0.8, Fast the value of Normal_WaitBetweenEntries (0.25), and any
        /// other value 1.
        /// </summary>
        public static float DialogueSpeedToTimeMultiplier(in DialogueSpeed speed)
        {
            switch (speed)
            {
                case DialogueSpeed.Slow:
                    return 1.2f;

                case DialogueSpeed.Normal:
                    return 0.8f;

                case DialogueSpeed.Fast:
                    return Normal_WaitBetweenEntries;

                default:
                    return 1f;
            }
        }


        public const char DialogueEntrySeparator = ',';
        public const int FirstPartMinChars = 25;
        public const int SecondPartMinChars = 10;

        private const float Normal_WaitBetweenEntries = 0.25f;

        private const float Normal_BubbleAppearTime = 0.4f;
        private const float Normal_CharWaitTime = 0.07f;
        /// <summary>
        /// With the 0.8 multiplier this gives 0.056 per character, 0.2 between entries and 0.32 for
        /// the bubble.
        /// </summary>
        public static float GetCharWaitTime() => Normal_CharWaitTime * DialogueTimeMultiplier();

        public static float GetWaitTimeBetweenEntries() => Normal_WaitBetweenEntries * DialogueTimeMultiplier();

        public static float GetBubbleAppearTime() => Normal_BubbleAppearTime * DialogueTimeMultiplier();

        private List<DialogueContext> entries = new List<DialogueContext>();
        public IEnumerable<DialogueContext> Entries => entries;


        public event Action<DialogueEventContext> OnDialogueAdded;

		/// <summary>
		/// Stores the entry and raises OnDialogueAdded with the callback; with no listener, the
		/// callback is never run.
		/// </summary>
		public void AddEntry(IDialogueEntry entry, string viewport, Action onComplete)
        {
            DialogueContext context = new DialogueContext(viewport, entry);
			entries.Add(context);

			OnDialogueAdded?.Invoke(new DialogueEventContext(context, onComplete));
        }

        /// <summary>
        /// Adds dialogue to the queue without invoking the AddDialogue event
        /// Can be used if you need a certain order or silent events
		/// </summary>
		public void AddEntrySilent(IDialogueEntry entry, string viewport = null)
        {
            DialogueContext context = new DialogueContext(viewport, entry);
            entries.Add(context);
        }

        #region Button Requests

        public event Action<ButtonRequestContext> OnButtonRegistered;
        public event Action<ButtonUnregisterContext> OnButtonUnregistered;

        public void RegisterButton(LocalizedField request, Action onComplete, string viewport = null) 
        {
            // With no listener the callback runs at once, so a caller waiting on the button still
            // continues.
            if(OnButtonRegistered == null)
			{
                onComplete?.Invoke();
                return;
			}
            OnButtonRegistered.Invoke(new ButtonRequestContext(viewport, request, onComplete));
		}


        public void UnregisterButton(LocalizedField requestKey)
        {
            UnregisterButton(requestKey.key);
		}

		public void UnregisterButton(string requestKey, string viewport = null)
        {
            OnButtonUnregistered?.Invoke(new ButtonUnregisterContext(viewport, requestKey));
        }

        #endregion

        public void Clear()
        {
			entries.Clear();
            // Unlike Hide and Refresh, this also empties the stored entries.
            OnClear?.Invoke();
        }

        #region View-only actions

        public event Action OnClear;
        public event Action OnHide;
        public event Action OnRefresh;

        /// <summary>
        /// Use if only the view changes
        /// </summary>
        public void Hide()
        {
            OnHide?.Invoke();
        }

        /// <summary>
        /// Use if only the view changes
        /// </summary>
        public void Refresh()
		{
            OnRefresh?.Invoke();
		}

		#endregion


		/// <summary>
		/// Recursive function to separate dialogue text in multiple entries
		/// </summary>
		public static List<string> SeparateByChar(string original, char separator = ',')
        {
            // Returns null when the text has no separator, otherwise the entries in order. Each
            // entry keeps its trailing separator and the leading space of the next part.
            string[] splitParts = original.Split(separator);
            int totalChars = original.Length;

            //No need to separate
            if (splitParts.Length <= 1)
                return null;

            List<string> separatedEntries = new List<string>();
            for(int i = 0; i < splitParts.Length; i++)
            {
                // Whitespace-only parts are skipped only at the start of an entry.
                if (string.IsNullOrWhiteSpace(splitParts[i])) continue;

                string entry = GetEntryAddingSeparator(string.Empty, i, out int lastEntryIndex);
                // Jump past every part the entry swallowed; the loop's i++ then moves to the first
                // unused part, and totalChars below shrinks to roughly the length still to split.
                i = lastEntryIndex;

                separatedEntries.Add(entry);
                totalChars -= entry.Length;
            }

            return separatedEntries;

            string GetEntryAddingSeparator(string entry, in int currentIndex, out int lastEntryIndex)
			{
                lastEntryIndex = currentIndex;
                if (currentIndex + 1 >= splitParts.Length)
                {
                    return entry + splitParts[currentIndex];
                }

                entry += splitParts[currentIndex] + DialogueEntrySeparator;

                if (entry.Length < FirstPartMinChars || totalChars - entry.Length < SecondPartMinChars)
                    return GetEntryAddingSeparator(entry, currentIndex + 1, out lastEntryIndex);

                return entry;
			}
        }
    }
}
