/*
 * Runs the doctor-name signing step, but only when the save has no doctor name yet. Otherwise it
 * logs an error and ends. It subscribes to the sign-start and sign-apply events and sends the
 * "MedicalCard_sign" indicator to the codex bus. It waits for signing to start, then clears the
 * indicator by invoking it with no argument, and waits for the name to be applied. Each handler
 * unsubscribes itself the first time it runs.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class ProgrammableSignatureDefine : ProgrammableEventSequence
    {
        public override IEnumerator E_Seq()
        {
            var isDefined = false;
            var startedDefine = false;

            // A null, empty or whitespace-only saved name counts as not yet defined.
            string signName = SaveUtils.SaveData.GetModule<PlayerSaveModule>().doctorName;

            if (string.IsNullOrWhiteSpace(signName) is false)
            {
                Debug.LogError("Name already defined");
                yield break;
            }
            var eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            isDefined = false;
            startedDefine = false;
            
            // Unsubscribes before setting the flag, so later apply events no longer reach this
            // sequence. The applied name is stored only in the local signName.
            void OnDefine(string argSign)
            {
                eventGameModule.InteractableEventBus.OnSignDefineApply -= OnDefine;
                isDefined = true;

                signName = argSign;
            }

            void OnDefineStart()
            {
                eventGameModule.InteractableEventBus.OnSignDefineStart -= OnDefineStart;
                startedDefine = true;
            }

            // Handlers are subscribed before the indicator is raised, so a start or apply that
            // follows it is not missed.
            eventGameModule.InteractableEventBus.OnSignDefineApply += OnDefine;
            eventGameModule.InteractableEventBus.OnSignDefineStart += OnDefineStart;
            eventGameModule.CodexBookEventBus.InvokeIndicatorChanged
                ("MedicalCard_sign");
            
            // Signing must start before the indicator is cleared. Completion is awaited only after
            // that.
            yield return new WaitUntil(() => startedDefine);
            
            eventGameModule.CodexBookEventBus.InvokeIndicatorChanged();
            yield return new WaitUntil(() => isDefined);
        }
    }
}
