/*
 * Hides the inside visitor's dialogue, fades its character view out over the set time, then
 * destroys the view's GameObject. It ends quietly if no VisitorProcess is inside.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class FadeDestroyCharacter : ProgrammableEventSequence
    {
        /// <summary>
        /// Fade duration passed to FadeOut.
        /// </summary>
        [SerializeField] private float time;
        public override IEnumerator E_Seq()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();

            if(visitorModule.TryGetInsideProcess<VisitorProcess>(out var visitorProcess) == false) yield break;
            Debug.Log("Lukoil");
            (visitorProcess.Visitor as CharacterModel).DialogueModel.Hide();
            // Destroy is deferred until the tween's completion is yielded, so the fade plays in
            // full first.
            yield return visitorProcess.CharacterView.FadeOut(time).WaitForCompletion();
            UnityEngine.Object.Destroy(visitorProcess.CharacterView.gameObject);
        }
    }
}
