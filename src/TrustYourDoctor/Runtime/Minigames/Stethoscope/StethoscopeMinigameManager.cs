/*
 * Runs the stethoscope minigame. OnDataSet spawns one stethoscope body part per controlled body
 * part of the visitor's audio symptom container; if there is no such container, it asks the
 * minigame module to unload. After that it places the stethoscope in front of the patient, starts
 * dragging it at once, subscribes to drop-target changes and the before-unload event, and hides
 * the cursor. MinigameEnd undoes these steps: it kills the drag, unsubscribes, destroys the
 * spawned parts and tries to show the cursor. The bodyParts list carries the spawned objects from
 * setup to teardown.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.Core.GameCursor;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.Level;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Minigames.Stethoscope
{
    public class StethoscopeMinigameManager : MinigameManager
    {
        [SerializeField] private StethoscopeView stethoscope;
        [SerializeField, Space] private StethoscopeBodypartData bodyPartsData;

        /// <summary>
        /// Alternative prefabs, chosen by exact GameObject name when a stethoscope symptom names
        /// one in overrideStethoscopeView.
        /// </summary>
        [SerializeField] private StethoscopeBodyPart[] overridePrefabs;
        
        private List<StethoscopeBodyPart> bodyParts;
        
        protected override void SetupInput()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.SetInputProfile<StethoscopeInputProfile>();
        }

        public override void OnDataSet(MinigameContext context)
        {
            // On failure base.OnDataSet never runs, so no camera, drag or event hookup happens
            // before the unload.
            if (!InitializeBodyParts((context as DiagnosisMinigameContext).Visitor))
            {
                GameModulesHandler.GameModules.GetModule<MinigameModule>().BeginUnloadMinigame();
                return;
            }

            base.OnDataSet(context);

            var dndModule = GameModulesHandler.GameModules.GetModule<DragAndDropModule>();
            var dt = stethoscope.GetComponent<DragTarget>();
            
            stethoscope.Init(MinigameCamera);
            dt.RelativeCamera = MinigameCamera;

            // Puts the stethoscope 1 unit along the patient image's negative forward axis. For
            // example, a patient at (0,0,5) facing +z gives (0,0,4).
            var transform = Singleton<CharacterComePath>.Instance.CurrentCharacter.PatientImage.transform;
            var patientTransform = transform.position;
            var patientForward = -transform.forward;
            stethoscope.transform.position = (patientTransform + patientForward * 1f);
                
            // Starts the drag and marks the stethoscope as the raycaster's pressed object, so it
            // is in drag from the first frame.
            dt.MouseDown();
            
            GameModulesHandler.GlobalModules.GetModule<InputModule>().Raycaster.OverrideDownedObject(dt.gameObject);
            
            // Both subscriptions are removed in MinigameEnd. The unload event fires for any
            // minigame, which is why MinigameEnd checks identity first.
            dndModule.OnDropTargetChange += stethoscope.DragTargetChange;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().MinigameEventBus.OnBeforeMinigameUnloaded +=
                MinigameEnd;
            
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().HideCursor();
        }

        private bool InitializeBodyParts(VisitorProcess visitor)
        {
            // Fails with no visitor, or when the character view is missing or destroyed (Unity's
            // bool conversion).
            if(visitor == null || !visitor.CharacterView) return false;
            
            var containers = visitor.CharacterView.symptomContainers;
            AudioSymptomContainer audioSymptomContainer;
            // Uses only the first AudioSymptomContainer, and needs it to have at least one
            // controlled body part.
            if (containers.IsNullOrEmpty() || (audioSymptomContainer = containers.FirstOrDefault(s => s is AudioSymptomContainer) as AudioSymptomContainer) is null ||
                audioSymptomContainer.ControlledBodyParts.IsNullOrEmpty())
                return false;
            
            bodyParts = new List<StethoscopeBodyPart>(audioSymptomContainer.ControlledBodyParts.Length);
            foreach (var bp in audioSymptomContainer.ControlledBodyParts)
            {
                var data = bodyPartsData.GetData(bp.BodyPart);
                // Parts with no data entry are skipped, so the list can end up shorter than the
                // controlled parts, or even empty, while still returning true.
                if (data is null) continue;
                
                // If the assigned symptom is not a StethoscopeSymptom, symptom is null and the
                // default prefab is used.
                var symptom = bp.assignedSymptom as StethoscopeSymptom;
                StethoscopeBodyPart stethoscopeBodyPart;

                // The override is used only when the symptom names one and a prefab with that
                // exact name exists. Either prefab is parented under the body part's transform.
                if (symptom && !string.IsNullOrWhiteSpace(symptom.overrideStethoscopeView) &&
                    (stethoscopeBodyPart = overridePrefabs.FirstOrDefault(p => p.gameObject.name == symptom.overrideStethoscopeView)))
                {
                    stethoscopeBodyPart = Instantiate(stethoscopeBodyPart, bp.transform);
                }
                else
                {
                    stethoscopeBodyPart = Instantiate(data.prefab, bp.transform);
                }

                stethoscopeBodyPart.Init(symptom, data);
                bodyParts.Add(stethoscopeBodyPart);
            }

            return true;
        }

        private void RemoveBodyParts()
        {
            // Clearing the list to null afterwards makes a second call return here.
            if (bodyParts.IsNullOrEmpty()) return;
            foreach (var bp in bodyParts)
            {
                Destroy(bp.gameObject);
            }

            bodyParts = null;
        }

        private void MinigameEnd(MinigameManager mm)
        {
            // The event is raised for every minigame unload, so other managers' unloads are
            // ignored.
            if (mm != this) return;

            stethoscope.gameObject.SetActive(false);
            GameModulesHandler.GameModules.GetModule<EventGameModule>().MinigameEventBus.OnBeforeMinigameUnloaded -= MinigameEnd;
            var dndModule = GameModulesHandler.GameModules.GetModule<DragAndDropModule>();
            dndModule.OnDropTargetChange -= stethoscope.DragTargetChange;
            dndModule.KillDrag(stethoscope.GetComponent<DragTarget>());
            RemoveBodyParts();
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().TryShowCursor();
        }
    }
}
