/*
 * Binds a TMP dropdown to an integer ReactiveField. Init shows the stored option index without
 * firing change events, and user selections write the chosen index back. Options can be cleared
 * and added from code.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace TrustYourDoctor.UI.Settings
{
    public class DropdownSettingsField : SettingsField<int>
    {
        [SerializeField]
        private TMP_Dropdown dropdown;

        public TMP_Dropdown Dropdown => dropdown;

        private void Start()
        {
            dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        }

        private void OnDestroy()
        {
            dropdown.onValueChanged.RemoveListener(OnDropdownValueChanged);
        }

        protected override void OnInitialized()
        {
            // Without notify, so the write-back handler does not fire. TMP_Dropdown clamps the
            // index to its option count, so options should be added before Init.
            dropdown.SetValueWithoutNotify(_fieldReference.Value);
        }

        private void OnDropdownValueChanged(int valueIndex)
        {
			_fieldReference.Value = valueIndex;
		}

        public void ClearOptions()
        {
            dropdown.ClearOptions();
        }

        public void AddOptions(params string[] argOptions)
        {
            dropdown.AddOptions(argOptions.ToList());
            dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        }

        public void AddOptions(IEnumerable<string> argOptions)
        {
            dropdown.AddOptions(new List<string>(argOptions));
            dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        }
    }
}
