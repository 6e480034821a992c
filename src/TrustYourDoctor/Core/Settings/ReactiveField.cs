/*
 * A serializable value wrapper. Setting Value to a different value stores it and raises
 * onValueChanged. SetValueWithoutNotify stores the value without notifying, and the implicit
 * conversion reads the raw value.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.Settings
{
    [Serializable]
    public class ReactiveField<T>
    {
        [SerializeField] private T fieldValue;

        public event Action<T> onValueChanged;
        
        public ReactiveField(T argValue)
        {
            fieldValue = argValue;
        }

        public T Value
        {
            get => fieldValue;
            set
            {
                // An equal value returns early, so listeners are not re-run when the same setting
                // is written again.
                if (fieldValue.Equals(value))
                {
                    return;
                }

                fieldValue = value;
                onValueChanged?.Invoke(value);
            }
        }
        
        public static implicit operator T(ReactiveField<T> field)
        {
            return field.fieldValue;
        }

        public void SetValueWithoutNotify(T argValue)
        {
            // Same equality check as Value, but listeners are never called from this path.
            if (fieldValue.Equals(argValue))
            {
                return;
            }
            
            fieldValue = argValue;
        }
    }
}
