/*
 * Runs the magnifier minigame, showing one close-up body part at a time and letting the player
 * scroll through the patient's distinct body parts. OnDataSet reads the context, builds a
 * deduplicated part list with empty instance slots, shows the first part and wires the
 * MagnifierControls scroll event. SetupInput routes key presses through MagnifierInputProfile.
 * Both paths end in ScrollMagnifier, which clamps the index, locks the scroll buttons at the ends
 * and calls LoadBodyPart. LoadBodyPart instantiates each part on its first visit and afterwards
 * only toggles active objects. MinigameEnd undoes the subscriptions and the depth-of-field effect.
 */
using System;
using System.Linq;
using MiteZa.Core;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using JetBrains.Annotations;
using Evdevel;
using TrustYourDoctor.Core.Body;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.DiagnosisTools;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.MouseGameplay;
using UnityEngine;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Runtime.Minigames.Magnifier
{
    public class MagnifierMinigameManager : MinigameManager
    {
        public const float ScreenMovableFraction = 0.35f;

        [SerializeField] private CloseupBodyPart<MagnifiedBodyPart> bodyPartPrefabs;
        private MagnifierMinigameUI minigameUI;
        private PatientModel pm;
        /// <summary>
        /// Each entry pairs a body part from the context with its spawned instance, which stays
        /// null until that part is first shown.
        /// </summary>
        private (SymptomBodyPart, MagnifiedBodyPart)[] loadedMagnifiedBodyParts;
        private int bodyPartIndex;
        private MagnifiedBodyPart currentMagnifiedBodypart;

        private MagnifiedViewSymptom[] symptomsCache;

        protected override void SetupInput()
        {
            var inputMod = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputMod.SetInputProfile<MagnifierInputProfile>();
            var mv = inputMod.ActiveInputProfile as MagnifierInputProfile;
            mv.OnDirectionClick += OnDirectionKeyClick;
        }

        public override void OnDataSet(MinigameContext context)
        {
            base.OnDataSet(context);
            var uiMod = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            if (!uiMod.GetWidget<MagnifierMinigameUI>("LupaMinigame", out var lupaMinigameUI))
                throw new NullReferenceException("ui widget not found");
            // The context must be a MagnifierMinigameContext and its visitor a PatientModel;
            // either mismatch throws before any field is set.
            if (context is not MagnifierMinigameContext mgContext
                || context.Visitor.Visitor is not PatientModel patient) throw new NullReferenceException("Context object is null");

            minigameUI = lupaMinigameUI;
            pm = patient;

            // Grouping by BodyPart keeps only the first entry for each part, so a context that
            // lists a part twice gives a single scroll stop.
            loadedMagnifiedBodyParts = mgContext.bodyParts.GroupBy(b => b.BodyPart).Select(group => group.First())
                .Select(bp => ((bp, (MagnifiedBodyPart)null))).ToArray();
            symptomsCache = pm.TreatmentModel.Illness.symptoms.OfType<MagnifiedViewSymptom>().ToArray();
            LoadBodyPart(0);
            // Setup throws unless MagnifierInputProfile is active, which SetupInput installs. Up
            // is then disabled because the index starts at 0.
            minigameUI.magnifierController.Setup();
            minigameUI.magnifierController.SetSideEnabled(MouseNavigationModule.Side.Up, false);
            minigameUI.magnifierController.OnScroll += OnMagnifierScroll;
            var autoDragger =
                new AutoDragUI(minigameUI.magnifierController.gameObject,
                    (uiMod.ViewportSizeDelta*uiMod.CanvasScaleFactor).GetCenteredRect(ScreenMovableFraction));
            
            Singleton<PostProcessObject>.Instance.ToggleEffect("DepthOfField",true);
            GameModulesHandler.GameModules.GetModule<EventGameModule>().MinigameEventBus.OnBeforeMinigameUnloaded += MinigameEnd;
        }

        private void OnMagnifierScroll(MouseNavigationModule.Side argSide)
        {
            switch (argSide)
            {
                case MouseNavigationModule.Side.Down:
                    ScrollMagnifier(1);
                    break;
                case MouseNavigationModule.Side.Up:
                    ScrollMagnifier(-1);
                    break;
            }
        }

        private void OnDirectionKeyClick(int argDirection)
        {
            // The key sign is flipped, so Up (+1) moves to index - 1, the same as the Up scroll
            // button.
            ScrollMagnifier(-argDirection);
        }

        private void ScrollMagnifier(int argScroll)
        {
            bodyPartIndex += argScroll;
            // Example: with 3 parts at index 2, scrolling down gives 3, which is clamped to 2; Up
            // stays enabled and Down is disabled.
            bodyPartIndex = Mathf.Clamp(bodyPartIndex, 0, loadedMagnifiedBodyParts.Length - 1);
            
            minigameUI.magnifierController.SetSideEnabled(MouseNavigationModule.Side.Up,bodyPartIndex > 0);
            minigameUI.magnifierController.SetSideEnabled(MouseNavigationModule.Side.Down,bodyPartIndex < loadedMagnifiedBodyParts.Length-1);
            
            LoadBodyPart(bodyPartIndex);
        }

        private void LoadBodyPart(int partIndex)
        {
            // Out-of-range indices are ignored. This covers an empty part list, where
            // LoadBodyPart(0) does nothing.
            if (!loadedMagnifiedBodyParts.IndexInRange(partIndex)) return;
            var (part, bodyPart) = loadedMagnifiedBodyParts[partIndex];
            if (bodyPart == null)
            {
                // On the first visit, the race-specific prefab is spawned under the spawn
                // transform and initiated with the treatment model and cached symptoms. It is then
                // stored so later visits reuse it.
                bodyPart =
                    Instantiate(bodyPartPrefabs.FindBodyPart(part, pm.Race), minigameUI.bodypartSpawnTransform);

                bodyPart.Initiate(pm.TreatmentModel, symptomsCache);
                loadedMagnifiedBodyParts[partIndex] = (part, bodyPart);


                if (currentMagnifiedBodypart != null)
                    currentMagnifiedBodypart.gameObject.SetActive(false);
            }
            else if (currentMagnifiedBodypart != bodyPart)
            {
                // A cached part is reactivated and the current one hidden; choosing the part
                // already shown changes nothing.
                bodyPart.gameObject.SetActive(true);
                currentMagnifiedBodypart?.gameObject.SetActive(false);
            }

            currentMagnifiedBodypart = bodyPart;
        }

        private void MinigameEnd(MinigameManager mm)
        {
            // The unload event is shared by all minigames, so only this manager's own unload is
            // handled.
            if (mm != this)
                return;
            // The Unity null check skips unsubscribing when the widget has already been destroyed.
            if(minigameUI)
                minigameUI.magnifierController.OnScroll -= OnMagnifierScroll;
            Singleton<PostProcessObject>.Instance.ToggleEffect("DepthOfField",false);
            GameModulesHandler.GameModules.GetModule<EventGameModule>().MinigameEventBus.OnBeforeMinigameUnloaded -= MinigameEnd;
        }
    }
}
