/*
 * Holds the symptoms the player has diagnosed so far, in the order they were added, and tells
 * listeners through SymptomAdd each time a new one is recorded.
 */
using MiteZa.GameModules;
using System;
using System.Collections.Generic;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using System.Linq;
using Random = UnityEngine.Random;

namespace TrustYourDoctor.Core.Diagnosis
{
    public class DiagnosisModel
    {
		public List<Symptom> DiagnosedSymptoms { get; private set; } = new List<Symptom>();

		public event Action<Symptom> SymptomAdd;

		EventGameModule _eModule;

		/// <summary>
		/// Fetched from the module registry on first access and cached afterwards.
		/// </summary>
		EventGameModule EventModule
		{
			get
			{
				if (_eModule == null)
				{
					_eModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
				}
				return _eModule;
			}
		}

		public bool AddSymptom(Symptom symptom)
		{
			// A duplicate is refused with false and raises no event; the check uses the list's
			// equality comparison on Symptom.
			if (DiagnosedSymptoms.Contains(symptom))
				return false;

			DiagnosedSymptoms.Add(symptom);
			SymptomAdd?.Invoke(symptom);

			return true;
		}

		/// <summary>
		/// Reinicia el modelo
		/// </summary>
		public void Reset()
		{
			// Clears silently: SymptomAdd listeners are not told.
			DiagnosedSymptoms.Clear();
		}
	}
}
