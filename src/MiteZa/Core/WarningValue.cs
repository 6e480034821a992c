using UnityEngine;

namespace MiteZa.Core
{
    /// <summary>
    /// Slouží jako marker k téměř corner-caseovým situacím.
    /// Vypíše chybu pokud použit a vrátí defaultní hodnotu
    /// </summary>
    public class WarningValue<T>
    {
        public WarningValue(string variableName = "")
        {
            Debug.LogError(variableName + " Not implemented. Returning default value");
            value = default;
        }
        
        public WarningValue(T defaultValue, string variableName = "")
        {
            Debug.LogError($"{variableName} Not implemented. Returning {defaultValue}");
            value = defaultValue;
        }
        
        private T value;
        /// <summary>
        /// Lets the value stand in wherever a T is expected. The error is logged once, at
        /// construction, not on each read.
        /// </summary>
        public static implicit operator T(WarningValue<T> warning)
        {
            return warning.value;
        }
    }
}
