/*
 * Runs a visit that consists only of a dialogue. StartProcess spawns the character view into
 * CharacterComePath. The E_Tick coroutine knocks, brings the visitor in, plays the dialogue, may
 * wait for a continue button and then sends the visitor away. ProcessPlaceState goes Outside,
 * Inside, Left, and the visitor event bus hears of the arrival after ArriveSequence and of the
 * departure after LeaveSequence. Unlike the give-item visit, the camera is only focused and never
 * locked, and visitor.Arrive is not called.
 */
using System.Collections;
using MiteZa.Core;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Tutorial;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Level;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    public class JustDialogueVisitorProcess : VisitorProcess<CharacterModel>
    {
        private readonly IDialogueEvent _dialogueEvent;
        private readonly LocalizedField continueRequest;

        /// <summary>
        /// continueRequest may be null; E_Tick then skips the continue button and goes straight to
        /// leaving.
        /// </summary>
        public JustDialogueVisitorProcess(CharacterModel visitor, IDialogueEvent argDialogueEvent, LocalizedField continueRequest) : base(visitor)
        {
            this.visitor = visitor;
            _dialogueEvent = argDialogueEvent;
            this.continueRequest = continueRequest;
        }

        public override void StartProcess()
        {
            CharacterView = Object.Instantiate(visitor.CharacterInfo.viewPrefab);
            CharacterView.InitializeCharacter(visitor);
            Singleton<CharacterComePath>.Instance.SetCharacter(CharacterView);
            
            base.StartProcess();
        }

        public override IEnumerator E_Tick()
        {
            CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            ProcessPlaceState = ProcessPlaceState.Outside;
            
            yield return new KnockSequence().E_Seq();
            
            cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default);
            ProcessPlaceState = ProcessPlaceState.Inside;

            yield return new ArriveSequence(this).E_Seq();
            
            EventGameModule eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventGameModule.VisitorEventBus.InvokeVisitorArrived(visitor);
            
            // Yielding the Coroutine started on GameModuleManager holds this tick until the
            // dialogue sequence completes.
            yield return Singleton<GameModuleManager>.Instance.StartCoroutine(new CustomDialogueSequence(visitor, _dialogueEvent.DialogueProvider).E_Seq());

            if (continueRequest != null)
            {
                Debug.Log("wait continue button");
                yield return new ProgrammableContinueButton(continueRequest).E_Seq();   
            }

            yield return new LeaveSequence(this).E_Seq();
            
            eventGameModule.VisitorEventBus.InvokeVisitorLeave(visitor);
            ProcessPlaceState = ProcessPlaceState.Left;
            EndProcess();
        }
    }
}
