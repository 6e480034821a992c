/*
 * Text form field backed by an InputField. Its value is the field text, and every edit both raises
 * the change event and reruns the registered validation checks, writing the warning of each
 * failing check into a separate text element.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace MiteZa.Core
{
    [RequireComponent(typeof(InputField))]
    public class TextForm : FormItemBase
    {
        [SerializeField]
        private InputField _inputField;

        [SerializeField]
        private Text validationText;

        [SerializeField]
        private string key;

        /// <summary>
        /// Keyed by the delegate itself, so adding the same delegate instance twice makes
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<Func<string, bool>, string> validationChecks = new();

        public override event Action<string> onValueChanged;

        public override string Key => key;
        public override string Value => _inputField.text;

        private void Awake()
        {
            _inputField.onValueChanged.AddListener(v => onValueChanged?.Invoke(v));
            _inputField.onValueChanged.AddListener(v => ValidateText());
        }

        public void AddValidation([NotNull] Func<string, bool> check, string warning)
        {
            validationChecks.Add(check, warning);
        }

        public bool ValidateText()
        {
            validationText.text = "";
            foreach ((Func<string, bool> check, string warning) in validationChecks)
            {
                if (!check.Invoke(_inputField.text))
                {
                    validationText.text += $"{warning}\n";
                }
            }

            // Valid only when no warning was appended; two failing checks with warnings A and B
            // give the text "A\nB\n" and false. An empty warning still appends a newline, so it
            // also counts as a failure.
            return validationText.text == "";
        }
    }
}
