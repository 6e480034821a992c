/*
 * A form field whose value is one string picked from a set of choice components. Choices come from
 * the serialized list and are initialized in Awake, or are cloned from a template at runtime.
 * Setting the value highlights each choice whose value string matches and then raises the change
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiteZa.Core
{
    public class MultiChoiceForm : FormItemBase
    {
        [SerializeField]
        private List<FormChoice> choices = new();

        [SerializeField]
        private string key;

        [SerializeField]
        private FormChoice choiceTemplate;

        private string _value;

        public override event Action<string> onValueChanged;

        public override string Key => key;
        public override string Value => _value;

        private void Awake()
        {
            foreach (FormChoice choice in choices)
            {
                choice.Initialize(this);
            }
        }

        public FormChoice AddChoice(string value)
        {
            // Instantiate copies the template's active state, so the clone is explicitly
            // activated.
            FormChoice item = Instantiate(choiceTemplate, transform);
            item.gameObject.SetActive(true);
            item.value = value;
            item.Initialize(this);
            choices.Add(item);
            return item;
        }

        public void SetValue(string argValue)
        {
            _value = argValue;
            foreach (FormChoice choice in choices)
            {
                // Matching is plain string equality, so several choices sharing a value are all
                // focused, and a value no choice holds leaves every choice unfocused.
                choice.Focus(choice.value == _value);
            }

            onValueChanged?.Invoke(argValue);
        }

        public void ClearChoices()
        {
            foreach (FormChoice choice in choices)
            {
                Destroy(choice.gameObject);
            }

            // Destroy only takes effect at frame end, but the list is emptied now, so a following
            // SetValue never reaches the old choices.
            choices.Clear();
        }

        public void SetValue(int index)
        {
            // Throws if index is outside the current choice list.
            SetValue(choices[index].value);
        }
    }
}
