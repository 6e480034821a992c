/*
 * Abstract component bases for form UI: a field exposing a key, a string value and a change event,
 * and a choice that a multi-choice form initializes and highlights.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace MiteZa.Core
{
    public abstract class FormItemBase : MonoBehaviour
    {
        public abstract event Action<string> onValueChanged;

        public abstract string Key { get; }
        public abstract string Value { get; }
    }

    public abstract class FormChoice : MonoBehaviour
    {
        public string value;

        public abstract void Initialize(MultiChoiceForm form);

        public abstract void Focus(bool focused);
    }
}
