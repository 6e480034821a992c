// Stand-in for TextMesh Pro (TMPro) input controls (TMP_InputField, TMP_Dropdown), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged ??= new OnChangeEvent(); set => m_OnValueChanged = value; }
        /// <summary>
        /// This stub never raises onEndEdit, since nothing edits the field; TextMesh Pro raises it
        /// when the user ends an edit.
        /// </summary>
        public SubmitEvent onEndEdit { get => m_OnEndEdit ??= new SubmitEvent(); set => m_OnEndEdit = value; }

        public string text
        {
            get => m_Text;
            set
            {
                value ??= string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged ??= new DropdownEvent(); set => m_OnValueChanged = value; }
        public int value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool notify)
        {
            int clamped = m_Options.Count == 0 ? 0 : Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (clamped == m_Value) return;
            m_Value = clamped;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(m_Value);
        }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options) m_Options.Add(new OptionData(o));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            // A value past the last option blanks the caption here, where TextMesh Pro clamps the
            // index and shows the last option; such a value can remain after options is set to a
            // shorter list.
            if (m_CaptionText != null)
                m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text ?? string.Empty : string.Empty;
        }
    }
}
