/*
 * Waits until a HumorsCircle appears in the scene and shows a value that encodes the configured
 * illness category and dose.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.Assertions;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class ProgrammableSetHumorsCircleValue : ProgrammableEventSequence
    {
        [SerializeField] private IllnessCategory illnessCategory;
        [SerializeField] private int dose;

        public override IEnumerator E_Seq()
        {
            var treatmentParameter = GameModulesHandler.GameModules.GetModule<TreatmentModule>().TreatmentParameters;
            // Encodes category and dose as one number. With Id 2, maxSymptomValue 10 and dose 3
            // the target is 2 * 10 + 3 = 23.
            var targetValue = illnessCategory.Id * treatmentParameter.maxSymptomValue + dose;

            // Searches the scene every frame until a HumorsCircle exists. The second lookup then
            // picks up the object found.
            yield return new WaitUntil(() => UnityEngine.Object.FindObjectOfType<HumorsCircle>());
            var component = UnityEngine.Object.FindObjectOfType<HumorsCircle>();

            // Needs an exact match, so the wait ends only when the circle shows exactly
            // targetValue.
            yield return new WaitUntil(() => component.CurrentValue == targetValue);
        }
    }
}
