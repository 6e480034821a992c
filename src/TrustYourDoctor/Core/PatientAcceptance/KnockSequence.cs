/*
 * Coroutine steps that keep a visitor knocking until the player lets them in. Each constructor
 * subscribes to door interaction events, and the handler allows entry only when no visit process
 * is already inside. The coroutine checks that flag every frame and unsubscribes before it ends.
 * KnockSequence waits indefinitely, while KnockSequenceWithTimer also stops once its time runs
 * out.
 */
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Core.PatientAcceptance
{
    public class KnockSequence : Sequence
    {
        private bool _canInvite;

        public KnockSequence()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
            {
                eventGameModule.InteractableEventBus.OnInteractedDoor += HandleInteractedDoor;
            }
        }
        
        private void HandleInteractedDoor()
        {
            if (!GameModulesHandler.GameModules.TryGetModule(out VisitorModule visitorModule)) return;
            // Recomputed on every door interaction, so a click while someone is inside leaves the
            // visitor waiting.
            _canInvite = !visitorModule.HasInsideProcess();
        }

        public override IEnumerator E_Seq()
        {
            // The first knock comes after one second, then one every seven seconds while the
            // visitor waits.
            var soundTimer = 1f;
            
            while (true)
            {   
                soundTimer -= Time.deltaTime;
                if (soundTimer <= 0)
                {
                    GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.InvokeDoorKnocked();
                    soundTimer = 7f;
                }
                
                // Checked after the knock, so a knock can still be raised in the frame the visitor
                // is let in.
                if (_canInvite)
                {
                    if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
                    {
                        eventGameModule.InteractableEventBus.OnInteractedDoor -= HandleInteractedDoor;
                    }
                    yield break;
                }

                yield return null;
            }
            
           
        }
    }

    public class KnockSequenceWithTimer : Sequence
    {
        private float timer = 0;
        private bool _canInvite;
        private void HandleInteractedDoor()
        {
            if (!GameModulesHandler.GameModules.TryGetModule(out VisitorModule visitorModule)) return;
            _canInvite = !visitorModule.HasInsideProcess();
        }

        /// <summary>
        /// Subscribing here means door clicks made before E_Seq starts running are already counted.
        /// </summary>
        public KnockSequenceWithTimer(float argTimer)
        {
            timer = argTimer;
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
            {
                eventGameModule.InteractableEventBus.OnInteractedDoor += HandleInteractedDoor;
            }
        }

        public override IEnumerator E_Seq()
        {
            var soundTimer = 1f;
            // Runs while time remains and knocks every five seconds after the first. Example: 10
            // seconds gives knocks near 1 and 6 seconds, and the loop stops shortly after 10.
            while (timer >= 0)
            {
                timer -= Time.deltaTime;
                soundTimer -= Time.deltaTime;
                if (soundTimer <= 0)
                {
                    GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.InvokeDoorKnocked();
                    soundTimer = 5f;
                }
                if (_canInvite)
                {
                    if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
                    {
                        eventGameModule.InteractableEventBus.OnInteractedDoor -= HandleInteractedDoor;
                    }
                    yield break;
                }
                yield return null;
            }

            // The timeout exit also unsubscribes, so both ways out leave no handler behind.
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule1))
            {
                eventGameModule1.InteractableEventBus.OnInteractedDoor -= HandleInteractedDoor;
            }

        }
    }
}
