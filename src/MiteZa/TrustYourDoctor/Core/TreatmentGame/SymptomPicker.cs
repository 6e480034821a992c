/*
 * Strategies for picking one symptom for an illness during generation. Each picker asks
 * TreatmentModule's SymptomsDatabase for a symptom of its kind and returns null when there is
 * none. Available tells the generator whether the picker may run at all. Category and physical
 * pickers are always available, while the tool picker needs the MagnifierSymptoms or
 * StethoscopeSymptoms global flag.
 */
using System;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.Runtime;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [Serializable]
    public abstract class SymptomPicker
    {
        public abstract Symptom GetSymptom(Illness argIllness);
        public abstract bool Available();
    }

    [Serializable]
    public sealed class CategorySymptomPicker : SymptomPicker
    {
        public override Symptom GetSymptom(Illness argIllness)
        {
            // A failed lookup yields null, which GenerateSymptoms skips.
            return GameModulesHandler.GameModules.GetModule<TreatmentModule>().SymptomsDatabase.TryGetIllnessCategorySymptom(argIllness, out Symptom symptom)
                ? symptom
                : null;
        }

        public override bool Available() => true;
    }

    [Serializable]
    public sealed class PhysicalSymptomPicker : SymptomPicker
    {
        public override Symptom GetSymptom(Illness argIllness)
        {
            return GameModulesHandler.GameModules.GetModule<TreatmentModule>().SymptomsDatabase.TryGetPhysicalSymptom(argIllness, out Symptom symptom)
                ? symptom
                : null;
        }

        public override bool Available() => true;
    }

    [Serializable]
    public sealed class ToolSymptomPicker : SymptomPicker
    {
        public override Symptom GetSymptom(Illness argIllness)
        {
            return GameModulesHandler.GameModules.GetModule<TreatmentModule>().SymptomsDatabase.TryGetToolSymptom(argIllness, out Symptom symptom)
                ? symptom
                : null;
        }

        public override bool Available()
        {
            GlobalGameVariablesModule variables = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            // Either flag is enough; with neither, GenerationRule.Available does not count this
            // picker and GenerateSymptoms skips it.
            return variables.HasFlags("MagnifierSymptoms") || variables.HasFlags("StethoscopeSymptoms");
        }
    }
}
