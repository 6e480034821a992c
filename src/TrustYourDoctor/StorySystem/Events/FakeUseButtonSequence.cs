/*
 * Takes over the treatment module's medicine-use hook until one medicine use happens, then clears
 * the hook.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class FakeUseButtonSequence : ProgrammableEventSequence
    {
        public override IEnumerator E_Seq()
        {
            var used = false;
            var treatmentModule = GameModulesHandler.GameModules.GetModule<TreatmentModule>();
            // Replaces any override already set. The callback's argument is ignored because any
            // use counts.
            treatmentModule.OnMedicineUseOverride = (_) =>
            {
                used = true;
            };
            yield return new WaitUntil(() => used);
            // Cleared after the first use, so later uses go back to the module's own handling.
            treatmentModule.OnMedicineUseOverride = null;
        }
    }
}
