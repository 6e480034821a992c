/*
 * Tutorial steps, each a coroutine whose E_Seq finishes once one player action or game state is
 * reached: a camera focus, an open codex page, a timer or subtitle, a light state, a creature
 * deactivation, a finished item use, an injected medicine, a syringe state or a loaded minigame.
 * Most steps poll a condition every frame with WaitUntil or WaitWhile against game modules.
 * Event-driven steps subscribe a handler that sets a flag the wait reads, then unsubscribe either
 * after the wait or inside the handler once it matches. Steps that watch a patient stop at once
 * when the visitor inside is not one.
 */
using MiteZa.Core;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using static FixedCamera;
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.GameItems.UsableItems;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Settings;
using TrustYourDoctor.Core.Usables;
using TrustYourDoctor.Core.Utilities;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class LookAtFocusPointByKey : TutorialSequences
    {

        [SerializeField]
        private string focusPointKey;

        public override IEnumerator E_Seq()
        {
            // The module is fetched once, and the lambda below reuses that instance every frame.
            CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            yield return new WaitUntil(() =>
            {
                // Completes on the first frame the current focus point's key equals focusPointKey
                // by ordinal string comparison.
                return cameraModule.CurrentFocusPoint.key == focusPointKey;
            });
        }

    }

    [Serializable]
    public class LookAtMedicine : TutorialSequences
    {

        [SerializeField]
        private IllnessCategory illnessCategory;

        public override IEnumerator E_Seq()
        {
            CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            yield return new WaitUntil(() =>
            {
                // Only a focus point carrying a MainMedicineComponent of the configured category
                // ends the wait. Any other focus point keeps it running.
                if (cameraModule.CurrentFocusPoint.TryGetComponent(out MainMedicineComponent medicine) && medicine.illnessCategory == illnessCategory)
                    return true;

                return false;
            });
        }

    }

    [Serializable]
    public class WaitForOpenedCodexPage : TutorialSequences
    {

        [SerializeField]
        private string pageKey;

        public override IEnumerator E_Seq()
        {
            // Keys are resolved under the Codex/Pages/ prefix, so pageKey holds only the last
            // segment; for example, "Flu" becomes "Codex/Pages/Flu".
            string fullKey = $"Codex/Pages/{pageKey}";
            IllnessCodexGameModule modulesInstance = GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>();
            CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();

            int codexPage = modulesInstance.PageOf(fullKey);
            // A negative index means the key is unknown, so the step logs an error and ends
            // immediately instead of waiting.
            if (codexPage < 0)
            {
                Debug.LogError($"Page with key {pageKey} not found!");
                yield break;
            }

            yield return new WaitUntil(() =>
            {
                // activePages holds the left and right indices of the open spread, and the target
                // may sit on either side. The camera must also be focused on the book, so an open
                // page alone is not enough.
                bool leftPage = modulesInstance.IllnessCodexModel.activePages.x == codexPage;
                bool rightPage = modulesInstance.IllnessCodexModel.activePages.y == codexPage;

                return cameraModule.CurrentFocusType == FocusPointsType.Book && (leftPage || rightPage);
            });
        }

    }

    [Serializable]
    public class WaitFor : TutorialSequences
    {

        [SerializeField]
        private float seconds;

        public override IEnumerator E_Seq()
        {
            // WaitForSeconds counts scaled time, so the step makes no progress while timeScale is
            // zero.
            yield return new WaitForSeconds(seconds);
        }

    }

    [Serializable]
    public class WaitForSubtitle : TutorialSequences
    {

        [SerializeField]
        private LocalizedField subtitleText;
        [SerializeField]
        private float skippableWaitTime;

        public override IEnumerator E_Seq()
        {
            UIModule uIModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uIModule.ShowWidgetAtOnce("TutorialSubtitles", subtitleText);

            uIModule.GetWidget("TutorialSubtitles", out TutorialTextWidget textWidget);

            ReactiveField<bool> skipped = new(false);
            // Skipping from the widget sets the reactive flag. That flag and the skippableWaitTime
            // timer are both handed to InterruptableAwaiter, which runs on the GameModuleManager
            // singleton.
            textWidget.SetSkippable(() => skipped.Value = true);

            yield return new InterruptableAwaiter(Singleton<GameModuleManager>.Instance, skipped, new WaitForSeconds(skippableWaitTime));

            // The subtitle is hidden only after the awaiter has finished.
            uIModule.HideWidgetAtOnce("TutorialSubtitles");
        }

    }

    [Serializable]
    public class WaitForLightState : TutorialSequences
    {

        /// <summary>
        /// true waits for the lights to be on, false for them to be off.
        /// </summary>
        [SerializeField]
        private bool waitForLit = true;

        public override IEnumerator E_Seq()
        {
            // isLit records that the wanted state was reached, whichever state that is, not that
            // the lights are on.
            bool isLit = false;

            // If the communal state already matches, the step ends without subscribing.
            if (GameModulesHandler.GameModules.GetModule<LightingGameModule>().GetCommunalState == waitForLit)
                yield break;

            void OnLightSwitch(bool argIsLit)
            {
                // Switches to the other state are ignored. On a match the handler removes itself,
                // so later switches no longer reach it.
                if (argIsLit != waitForLit)
                    return;

                isLit = true;
                GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus.OnLightSwitch -= OnLightSwitch;
            }

            GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus.OnLightSwitch += OnLightSwitch;
            yield return new WaitUntil(() => isLit);
        }

    }

    [Serializable]
    public class WaitForCreatureDeactivated : TutorialSequences
    {

        [SerializeField]
        private CreatureInfo creatureInfo;

        public override IEnumerator E_Seq()
        {
            bool deactivated = false;

            void OnCreatureDectivated(Creature creature)
            {
                // Only a creature whose creatureInfo equals the configured one completes the step.
                // Other creatures leave the handler subscribed.
                if (creature.creatureInfo != creatureInfo)
                    return;

                deactivated = true;
                GameModulesHandler.GameModules.GetModule<EventGameModule>().CreaturesEventBus.OnCreatureDectivated -= OnCreatureDectivated;
            }

            GameModulesHandler.GameModules.GetModule<EventGameModule>().CreaturesEventBus.OnCreatureDectivated += OnCreatureDectivated;
            yield return new WaitUntil(() => deactivated);
        }

    }

    [Serializable]
    public class UseUsableObject : TutorialSequences
    {

        [SerializeField]
        private UsableItemInfo usableItem;

        public override IEnumerator E_Seq()
        {
            UsablesModule usablesModule = GameModulesHandler.GameModules.GetModule<UsablesModule>();
            // An unknown item key logs an error and ends the step at once.
            if (!usablesModule.TryGetUsable(usableItem.itemKey, out IUsable usable))
            {
                Debug.LogError($"Usable {usableItem.itemKey} not found!");
                yield break;
            }

            // Starts true, so the wait holds until an end or a forced stop for this item is
            // reported.
            bool usableActive = true;

            Action<IUsable> OnUseEnd = (_usable) =>
            {
                // Matches by UniqueName prefix, so itemKey "Lamp" also accepts "Lamp_2".
                if (!_usable.UniqueName.StartsWith(usableItem.itemKey))
                    return;

                usableActive = false;
            };

            // A normal end and a forced stop both count as finished. The lambda is kept in a
            // variable so the same delegate can be removed after the wait.
            usablesModule.OnEndUse += OnUseEnd;
            usablesModule.OnUsableForceStopped += OnUseEnd;
            yield return new WaitWhile(() =>
            {
                return usableActive;
            });

            usablesModule.OnEndUse -= OnUseEnd;
            usablesModule.OnUsableForceStopped -= OnUseEnd;
        }

    }

    [Serializable]
    public class UseMedicine : TutorialSequences
    {

        [SerializeField]
        private IllnessCategory illnessCategory;
        [SerializeField]
        private int dose;

        public override IEnumerator E_Seq()
        {
            bool isDone = false;

            void OnMedicineUsed(Medicine medicine)
            {
                // A null illnessCategory accepts any MainMedicine. Otherwise the category must
                // match, and since && binds tighter than ||, the check reads (dose <= 0 and value
                // > 0) or value == dose. For example, dose 0 with value 3 passes, dose 2 with
                // value 3 fails, and dose 0 with value 0 passes through the equality.
                if (medicine is MainMedicine mainMedicine)
                    isDone = illnessCategory is null || (mainMedicine.illnessCategory == illnessCategory && (dose <= 0 && mainMedicine.value > 0 || mainMedicine.value == dose));
            }

            VisitorProcess visitorProcess;
            GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out visitorProcess);
            // A visitor who is not a patient has no treatment model to watch, so the step ends at
            // once.
            if (!visitorProcess.IsPatient(out PatientModel patient))
                yield break;

            patient.TreatmentModel.OnMedicineUsed += OnMedicineUsed;
            yield return new WaitUntil(() => isDone);
            // Removing the handler after the wait leaves no handler from this step on the
            // patient's treatment model.
            patient.TreatmentModel.OnMedicineUsed -= OnMedicineUsed;
        }

    }

    [Serializable]
    public class UseAnyMedicine : TutorialSequences
    {

        public override IEnumerator E_Seq()
        {
            bool isDone = false;

            void OnMedicineUsed(Medicine medicine)
            {
                // Any medicine type used on the current patient counts.
                isDone = true;
            }

            VisitorProcess visitorProcess;
            GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out visitorProcess);
            if (!visitorProcess.IsPatient(out PatientModel patient))
                yield break;

            patient.TreatmentModel.OnMedicineUsed += OnMedicineUsed;
            yield return new WaitUntil(() => isDone);
            patient.TreatmentModel.OnMedicineUsed -= OnMedicineUsed;
        }

    }

    [Serializable]
    public class UseMedicineButtonClick : TutorialSequences
    {

        public override IEnumerator E_Seq()
        {
            bool isDone = false;

            EventGameModule eventsBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            // The handler is a local function declared below. It is in scope for the whole method,
            // so the same delegate can be added here and removed after the wait.
            eventsBus.SyringeEventBus.OnUseMedicineButtonClicked += OnUseMedicineButtonClicked;

            yield return new WaitUntil(() => isDone);

            eventsBus.SyringeEventBus.OnUseMedicineButtonClicked -= OnUseMedicineButtonClicked;

            void OnUseMedicineButtonClicked()
            {
                isDone = true;
            }
        }

    }

    [Serializable]
    public class WaitForActiveSyringeMixModeSet : TutorialSequences
    {

        public bool mixModeRequired;

        public override IEnumerator E_Seq()
        {
            SyringeModule module = GameModulesHandler.GameModules.GetModule<SyringeModule>();
            // The syringe is read once. If another syringe becomes active during the wait, this
            // one is still the one checked.
            Syringe syringe = module.ActiveSyringe;

            // true waits until the syringe holds a MixedSyringeMedicine. false waits until it
            // holds anything else, including null, because "is not" is true for null.
            if (mixModeRequired)
            {
                yield return new WaitUntil(() =>
                {
                    return syringe.SyringeMedicine is MixedSyringeMedicine;
                });
            }
            else
            {
                yield return new WaitUntil(() =>
                {
                    return syringe.SyringeMedicine is not MixedSyringeMedicine;
                });
            }
        }

    }
    [Serializable]
    public class FillSyringeWithCategoryMedicine : TutorialSequences
    {

        [SerializeField]
        private IllnessCategory illnessCategory;
        [SerializeField]
        private int dose;

        public override IEnumerator E_Seq()
        {
            bool isDone = false;

            EventGameModule eventsBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventsBus.SyringeEventBus.OnCategorySyringeMedicineDoseChanged += OnCategorySyringeMedicineDoseChanged;

            isDone = false;
            yield return new WaitUntil(() => isDone);

            eventsBus.SyringeEventBus.OnCategorySyringeMedicineDoseChanged -= OnCategorySyringeMedicineDoseChanged;

            void OnCategorySyringeMedicineDoseChanged(CategorySyringeMedicine argMedicine, int argDose)
            {
                // The dose must match exactly. With dose 3, changes to 2 or 4 are ignored, and
                // only a medicine of the configured category reaching 3 finishes the step.
                if (argMedicine.medicineComponent.illnessCategory == illnessCategory && argDose == dose)
                {
                    isDone = true;
                }
            }
        }

    }

    [Serializable]
    public class UseAlternativeMedicineDose : TutorialSequences
    {

        public IllnessDose dose;

        /// <summary>
        /// Kept on the instance because the handler is a method rather than a local function. It is
        /// reset at each start so a previous run's result cannot complete this one at once.
        /// </summary>
        private bool _isMedicineUsed;

        public override IEnumerator E_Seq()
        {
            _isMedicineUsed = false;

            VisitorProcess visitorProcess;
            GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out visitorProcess);

            if (!visitorProcess.IsPatient(out PatientModel patient))
                yield break;

            patient.TreatmentModel.OnMedicineUsed += OnMedicineUsed;

            Debug.Log("Wait use");
            yield return new WaitUntil(() => _isMedicineUsed);

            patient.TreatmentModel.OnMedicineUsed -= OnMedicineUsed;
        }

        private void OnMedicineUsed(Medicine medicine)
        {
            // Only a ParityMedicine whose dose equals the configured one counts; other medicines
            // are ignored.
            if (medicine is ParityMedicine parityMedicine && parityMedicine.dose == dose)
            {
                _isMedicineUsed = true;
            }
        }

    }

    [Serializable]
    public class UseAlternativeMedicineHealth : TutorialSequences
    {

        [SerializeField]
        private IllnessHealthType healthType;

        /// <summary>
        /// Instance field reset at each start, for the same reason as in the dose step above.
        /// </summary>
        private bool _isMedicineUsed;

        public override IEnumerator E_Seq()
        {
            _isMedicineUsed = false;

            VisitorProcess visitorProcess;
            GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out visitorProcess);

            if (!visitorProcess.IsPatient(out PatientModel patient))
                yield break;

            patient.TreatmentModel.OnMedicineUsed += OnMedicineUsed;

            Debug.Log("Wait use");
            yield return new WaitUntil(() => _isMedicineUsed);

            patient.TreatmentModel.OnMedicineUsed -= OnMedicineUsed;
        }

        private void OnMedicineUsed(Medicine medicine)
        {
            // Only a ColorMedicine with the configured health type ends the wait.
            if (medicine is ColorMedicine parityMedicine && parityMedicine.healthType == healthType)
            {
                _isMedicineUsed = true;
            }
        }

    }

    [Serializable]
    public class MinigameStarted : TutorialSequences
    {

        /// <summary>
        /// Holds the MinigameManager subtype that the loaded minigame must be.
        /// </summary>
        [SerializeField]
        private SerializedType<Core.Minigames.MinigameManager> type;

        public override IEnumerator E_Seq()
        {
            bool ended = false;
            EventGameModule eventsBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();

            void OnMinigameStart(Core.Minigames.MinigameManager argMinigameManager)
            {
                // Compares exact runtime types, so a subclass of the configured type does not
                // count. On a match the handler removes itself before setting the flag.
                if (argMinigameManager.GetType() == type.Type)
                {
                    eventsBus.MinigameEventBus.OnMinigameLoaded -= OnMinigameStart;
                    ended = true;
                }
            }

            // The subscription starts only when the step runs, so a minigame loaded earlier is not
            // seen.
            eventsBus.MinigameEventBus.OnMinigameLoaded += OnMinigameStart;

            ended = false;
            yield return new WaitUntil(() => ended);
        }

    }
}
