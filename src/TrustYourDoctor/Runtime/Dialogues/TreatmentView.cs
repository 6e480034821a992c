/*
 * Dialogue view that shows one speech bubble at a time and closes each one after the speaker
 * finishes. A new entry destroys the current bubble, spawns a random bubble prefab, and once its
 * appear tween ends starts a wait sized by the speaker. When the wait ends, a bubble that is still
 * current fades out, is destroyed, and then reports completion. ShowDialogue and HideDialogue only
 * toggle this object's active state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using DG.Tweening;
using JetBrains.Annotations;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.NewDialogueSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Dialogues
{
    public class TreatmentView : MonoBehaviour, IDialogueView
    {
        [SerializeField]
        string viewportKey;

        public string ViewportKey => viewportKey;
        
        [SerializeField]
        Transform spawnTransform;
            
        [SerializeField]
        DialogueBubble[] bubblePrefabs;

        /// <summary>
        /// Optional; without a speaker the wait after each bubble appears is zero seconds.
        /// </summary>
        [CanBeNull] public IDialogueSpeaker Speaker { get; set; }
        
        /// <summary>
        /// Latest bubble spawned; every later callback compares against it to learn whether its own
        /// bubble has been replaced.
        /// </summary>
        DialogueBubble previous;

        public void Clear()
        {
            
        }

        public void HideDialogue()
        {
            gameObject.SetActive(false);
        }
        
        public void SetDialogueEntry(string entry, float waitTime, Action onComplete)
        {
            // A bubble replaced before finishing is destroyed at once and its onComplete is never
            // invoked.
            if (previous)
                Destroy(previous.gameObject);
            
            var bubble = Instantiate(bubblePrefabs.RandomElement(), transform);
            bubble.transform.localPosition = Vector3.zero;
            previous = bubble;
            bubble.SetText(entry);
            
            bubble.Hide_Immediate();
            bubble.Appear(.36f, () =>
            {
                // Replaced during the 0.36 s appear, the bubble skips its wait so only the latest
                // entry can complete.
                if (previous != bubble)
                    return;
                // Runs on GameModuleManager's instance, so deactivating this view through
                // HideDialogue does not stop the wait.
                GameModuleManager.Instance.StartCoroutine(E_Await(entry, onComplete));
            });
        }

        IEnumerator E_Await(string msg, Action onComplete)
        {
            var bubble = previous;
            // Speak's return value is used as the wait in seconds before fading.
            yield return new WaitForSeconds(Speaker == null ? 0 : Speaker.Speak(msg));

            if (previous && previous == bubble)
            {
                bubble.Hide_FadeOut(1.2f, () =>
                {
                    // Guards against the bubble being destroyed elsewhere during the 1.2 s fade;
                    // onComplete still runs either way.
                    if (bubble && bubble.gameObject)
                        Destroy(bubble.gameObject);

                    onComplete?.Invoke();
                });
            }
        }
        
        public void SetEntriesImmediate(List<string> a)
        {
            
        }
        
        public void ShowDialogue()
        {
            gameObject.SetActive(true);
        }
    }
}
