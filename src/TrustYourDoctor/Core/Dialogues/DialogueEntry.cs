/*
 * Serialized dialogue line whose text comes from localization. GetMessage translates on each call,
 * and LocalizationKey yields null when no localized field is set.
 */
using System;
using MiteZa.Core.Localization;
using UnityEngine;

namespace TrustYourDoctor.Core.Dialogues
{
    [System.Serializable]
    public class DialogueEntry : IDialogueEntry
    {
        [SerializeField]
        private LocalizedField messageLocalized;

        public string GetMessage()
        {
            return messageLocalized.GetTranslation();
        }

        public string LocalizationKey => messageLocalized?.key;
        public float WaitTime => waitTime;
        /// <summary>
        /// Defaults to -1 unless set in the inspector.
        /// </summary>
        [SerializeField] private float waitTime = -1f;
    }
}
