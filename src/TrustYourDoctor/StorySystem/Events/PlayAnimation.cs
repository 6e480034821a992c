/*
 * Plays a named state on layer 0 of the inside visitor's character animator and waits until that
 * layer moves to another state. It stops quietly if there is no VisitorProcess or no character
 * view, and stops with an error if the state does not exist.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class PlayAnimation : ProgrammableEventSequence
    {
        [SerializeField] private string animName;

        public override IEnumerator E_Seq()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            if (visitorModule.TryGetInsideProcess<VisitorProcess>(out var visitorProcess) is false || !visitorProcess.CharacterView)
                yield break;

            var animator = visitorProcess.CharacterView.CharacterAnimator;
            // Hashed once so the existence check and the loop below compare against the same
            // short-name hash.
            int animHash = Animator.StringToHash(animName);

            if (!animator.HasState(0, animHash))
            {
                Debug.LogError(animator.gameObject.name + " does not have animation with name " + animName + "!");
                yield break;
            }

            Debug.Log("Anim " + animName + " begin");
            animator.Play(animName, 0);
            // The do-while yields at least one frame before the first check, so the Play request
            // can take effect before the current state is read.
            do
            {
                yield return null;
            }
            while (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == animHash);
            Debug.Log("Anim " + animName + " end");
        }
    }
}
