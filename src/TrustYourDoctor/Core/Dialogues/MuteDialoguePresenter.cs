/*
 * Shows a speechless visitor's dialogue as chalk drawings. On Start it takes the character from
 * the visitor process waiting outside and forwards each added entry to the view. It also mirrors
 * the room lighting into the view's lit flag. It reports an entry done once its drawing appears
 * and its wait time passes. Lighting subscriptions are dropped when the character leaves or this
 * object is destroyed.
 */
using System;
using System.Collections;
using MiteZa.Extensions;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using MiteZa.GameModules;

namespace TrustYourDoctor.Core.Dialogues
{
    public class MuteDialoguePresenter : MonoBehaviour
    {
        [SerializeField] private MuteDialogueView view;
        CharacterModel characterModel;

        private Action onComplete;
        private void Start()
        {
            GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetOutsideProcess<VisitorProcess>(out var process);
            characterModel = process.Visitor as CharacterModel;
            Init();
        }

        private void OnDestroy()
        {
            if(GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventModule))
            {
                eventModule.LightingEventBus.OnLightSwitch -= OnLightChanged;
                eventModule.LightingEventBus.OnLightFinished -= OnLightOver;
            }
        }

        private void Init()
        {
            characterModel.DialogueModel.OnDialogueAdded += EntryAdded;
            characterModel.OnLeave += OnLeaveStarted;

            LightingTool lightingTool = GameModulesHandler.GameModules.GetModule<LightingGameModule>().CurrentLighting;
            // Sets the initial lit state; with no current lighting tool, the board counts as dark.
            if (lightingTool != null) OnLightChanged(lightingTool.IsOn);
            else OnLightChanged(false);

            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventModule.LightingEventBus.OnLightSwitch += OnLightChanged;
            eventModule.LightingEventBus.OnLightFinished += OnLightOver;
        }

        private void OnLeaveStarted()
        {
            view.Leave();

            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventModule))
            {
                eventModule.LightingEventBus.OnLightSwitch -= OnLightChanged;
                eventModule.LightingEventBus.OnLightFinished -= OnLightOver;
            }
        }

        private void OnLightOver()
        {
            OnLightChanged(false);
        }

        private void OnLightChanged(bool isLit)
        {
            view.IsLit = isLit;
        }


        private void EntryAdded(DialogueEventContext context)
        {
            // Only the latest callback is kept; an entry added before the previous one completes
            // replaces it.
            onComplete = context.onComplete;

            // Started before ChangeDrawing: the coroutine runs up to its first yield at once, so
            // OnPictureShown is assigned before drawing begins. The coroutine is hosted on
            // GameModuleManager, not on this component.
            MiteZa.GameModules.GameModuleManager.Instance.StartCoroutine(E_Awaiter(context.dialogueContext.dialogueEntry.WaitTime));
            view.ChangeDrawing(context.dialogueContext.dialogueEntry.GetMessage());
            
        }

        private IEnumerator E_Awaiter(float waitTime)
        {
            bool shown = false;
            // Replaces any earlier handler, so only the newest coroutine is released when a
            // picture appears.
            view.OnPictureShown = () =>
            {
                shown = true;
            };
            
            yield return new WaitUntil(() => shown);
            yield return new WaitForSeconds(waitTime);

            onComplete?.Invoke();
        }
    }
}
