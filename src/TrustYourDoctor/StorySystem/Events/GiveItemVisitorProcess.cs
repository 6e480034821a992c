/*
 * Drives one visitor's scripted visit that plays a dialogue. StartProcess spawns and places the
 * character, then the E_Tick coroutine steps through knocking, arrival, dialogue, a pause and
 * departure. ProcessPlaceState moves from Outside to Inside to Left along the way. The visitor
 * event bus is told of the arrival before the dialogue and of the departure after leaving. The
 * camera module is locked for the arrival and dialogue, then released before the five-second
 * pause.
 */
using System.Collections;
using MiteZa.Core;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.GameActions;
using TrustYourDoctor.Runtime.Level;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    public class GiveItemVisitorProcess : VisitorProcess<CharacterModel>
    {
        private readonly IDialogueEvent dialogueEvent;

        public GiveItemVisitorProcess(CharacterModel visitor, IDialogueEvent argDialogueEvent) : base(visitor)
        {
            dialogueEvent = argDialogueEvent;
        }

        public override void StartProcess()
        {
            // The view is created from the visitor's own prefab, bound to the visitor and handed
            // to CharacterComePath, all before base.StartProcess runs.
            CharacterView characterView = Object.Instantiate(visitor.CharacterInfo.viewPrefab);
            characterView.InitializeCharacter(visitor);
            Singleton<CharacterComePath>.Instance.SetCharacter(characterView);
            
            base.StartProcess();
        }

        public override IEnumerator E_Tick()
        {
            CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            ProcessPlaceState = ProcessPlaceState.Outside;
            yield return new KnockSequence().E_Seq();
            
            cameraModule.isLocked = true;
            cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default);
            ProcessPlaceState = ProcessPlaceState.Inside;
            
            visitor.Arrive();

            yield return new ArriveSequence(this).E_Seq();
            
            EventGameModule eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventGameModule.VisitorEventBus.InvokeVisitorArrived(visitor);

            // The dialogue is started on the GameModuleManager singleton, and yielding the
            // returned Coroutine makes this tick wait until the dialogue finishes.
            yield return Singleton<GameModuleManager>.Instance.StartCoroutine(new CustomDialogueSequence(visitor, dialogueEvent.DialogueProvider).E_Seq());

            cameraModule.isLocked = false;
            
            yield return new WaitForSeconds(5f);
            
            yield return new LeaveSequence(this).E_Seq();

            eventGameModule.VisitorEventBus.InvokeVisitorLeave(visitor);
            ProcessPlaceState = ProcessPlaceState.Left;
            EndProcess();
        }
    }
}
