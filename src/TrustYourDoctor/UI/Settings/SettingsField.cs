/*
 * The base for settings controls. Init stores the ReactiveField a control edits, then calls
 * OnInitialized so the subclass can show that field's current value.
 */
using TrustYourDoctor.Core.Settings;
using UnityEngine;

namespace TrustYourDoctor.UI.Settings
{
	public abstract class SettingsField<T> : MonoBehaviour
	{
		protected ReactiveField<T> _fieldReference;
		
		public void Init(ReactiveField<T> argFieldReference)
		{
			_fieldReference = argFieldReference;
            
			OnInitialized();
		}

		protected abstract void OnInitialized();
	}
}
