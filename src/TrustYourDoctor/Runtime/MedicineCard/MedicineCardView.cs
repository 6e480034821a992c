/*
 * Shows the medical card for the visitor who is inside and controls when it can be signed.
 * Initialize resets the signable flag and alpha, replaces the presenter, fills in patient info and
 * the date, and starts ESpawn. ESpawn makes the card pop up in front of the camera and slide onto
 * the table. Only when that slide finishes does it set IsPlaced, enable medicines and subscribe
 * the focus observer to the OnTable focus point. Hide and HandleSignFinished undo the placement by
 * clearing IsPlaced, unsubscribing the observer and deactivating the object. CanInteract lets
 * signing happen only when the card is placed and a living patient with a signable process is
 * inside.
 */
using System;
using System.Collections;
using MiteZa.Core;
using MiteZa.Core.GameCursor;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using DG.Tweening;
using FMODUnity;
using Evdevel.Extensions;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SanitySystem;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Sequence = DG.Tweening.Sequence;

namespace TrustYourDoctor.Runtime.MedicineCard
{
    public class MedicineCardView : Singleton<MedicineCardView>, IInteractable
    {
        [SerializeField] private MedicalCardFocusObserver focusObserver;

        [Header("UI")]
        [SerializeField] private TextMeshProUGUI dayText;
        [SerializeField] private PatientInfoBlockView patientInfoBlockView;
        [SerializeField] private TreatmentStoryView treatmentStoryView;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private SignArea signArea;

        [SerializeField] private EventReference placementSound;

        private MedicineCardPresenter _presenter;
        /// <summary>
        /// Initialize sets this to true. SignAnimation clears it when it plays the signing, so each
        /// card is signed once.
        /// </summary>
        [Space] public bool isSignable;

        private ManipulatorMedcardEffect _medCardManipulatorAffect;

        /// <summary>
        /// A non-null effect makes the card show a random saved character, fetched with
        /// GetRandomCharacter(false), in place of the patient; setting null shows the real patient
        /// again. Nothing is redrawn until a presenter and its character model exist.
        /// </summary>
        public ManipulatorMedcardEffect MedCardManipulatorAffect
        {
            get => _medCardManipulatorAffect;
            set
            {
                _medCardManipulatorAffect = value;
                if (_presenter == null || _presenter.characterModel == null) return;

                if (_medCardManipulatorAffect == null)
                    UpdateUI(_presenter.characterModel.CharacterInfo);
                else
                    UpdateUI(SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters
                        .GetRandomCharacter(false));
            }
        }

        [field: SerializeField] public InteractionType InteractionType { get; private set; }

        public bool IsPlaced { get; private set; }

        public Sprite PatientSprite
        {
            get { return patientInfoBlockView.CharacterImage.sprite; }

            // The setter checks the view and image for Unity null before writing; the getter does
            // not.
            set
            {
                if (patientInfoBlockView && patientInfoBlockView.CharacterImage)
                    patientInfoBlockView.CharacterImage.sprite = value;
            }
        }

        public bool IsFocused => focusObserver.IsFocused;

        public void Initialize(CharacterModel argCharacterModel)
        {
            CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            CameraFocusPoint cameraFocusPoint = cameraModule.GetFocusPoint(FixedCamera.FocusPointsType.OnTable);
            // Unsubscribes first so an observer left from an earlier card does not stay
            // registered; ESpawn subscribes it again when placement finishes.
            cameraModule.UnSubscribeToMultiFocusPoint(cameraFocusPoint, focusObserver);
            isSignable = true;
            canvasGroup.alpha = 1;
            // AfterAwake and Hide deactivate this object, and Unity cannot start a coroutine on an
            // inactive object, so the manager runs it. ESpawn then activates the card itself.
            GameModuleManager.Instance.StartCoroutine(ESpawn());

            // The old presenter is disposed before the new one replaces it.
            _presenter?.Dispose();
            _presenter = new MedicineCardPresenter(this, argCharacterModel);
            _presenter?.Init();

            // Only patients have a treatment story, so other visitors leave the story view as it
            // was.
            if (argCharacterModel is PatientModel patientModel)
                treatmentStoryView.Initialize(patientModel.TreatmentModel.treatmentStoryModel);

            UpdateUI(argCharacterModel.CharacterInfo);
        }

        protected override void AfterAwake()
        {
            // The card starts hidden and stays that way until Initialize runs ESpawn.
            gameObject.SetActive(false);
            signArea.Initialize(this);
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out EventGameModule argE))
            {
                argE.InteractableEventBus.OnMedcardGivenToPatient += HandleSignFinished;
            }
        }

        protected override void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out EventGameModule argE))
            {
                argE.InteractableEventBus.OnMedcardGivenToPatient -= HandleSignFinished;
            }
        }

        public void Hide()
        {
            CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();

            // The camera is sent back to its default point only when it is on the card, so other
            // focus targets are left alone.
            if (cameraModule.CurrentFocusType == FixedCamera.FocusPointsType.MedicalCard)
                cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default);


            IsPlaced = false;
            CameraFocusPoint cameraFocusPoint = cameraModule.GetFocusPoint(FixedCamera.FocusPointsType.OnTable);
            cameraModule.UnSubscribeToMultiFocusPoint(cameraFocusPoint, focusObserver);

            _presenter?.Dispose();

            gameObject.SetActive(false);

            GameModulesHandler.GlobalModules.GetModule<CursorModule>().ClearCursorStack();
        }


        private void UpdateUI(CharacterInfoObject argCharacterInfo)
        {
            patientInfoBlockView.SetCharacter(argCharacterInfo);

            if (dayText)
            {
                int day = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
                // Day 1 maps to StoryStartDate itself and day 3 maps to two days after it. The
                // date is written as a two-digit day and month followed by the full year,
                // separated by dots.
                DateTime dateTime = GlobalGameVariablesModule.StoryStartDate.AddDays(day - 1);
                dayText.text = $"{dateTime.Day.ToString("D2")}.{dateTime.Month.ToString("D2")}.{dateTime.Year}";
            }
            else
                Debug.LogError($"PLACE THE DATETEXT REFERNCE IN MEDCARD!");
        }

        public bool CanInteract()
        {
            if (IsPlaced == false)
                return false;

            // With no visitor process inside, or with a non-patient visitor, the card cannot be
            // used.
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>()
                .TryGetInsideProcess<VisitorProcess>(out VisitorProcess argVisitorProcess))
            {
                if (TreatmentUtils.IsPatient(argVisitorProcess, out PatientModel argPatientModel) == false)
                    return false;

                return !argPatientModel.TreatmentModel.IsDead
                       && argVisitorProcess.CanSignMedicalCard;
            }
            else
                return false;
        }


        private IEnumerator ESpawn()
        {
            Transform cameraPointTransform =
                GameModulesHandler.GameModules.GetModule<CameraModule>().GetFocusPoint(FixedCamera.FocusPointsType.Default)
                    .point.transform;

            // The card starts 0.8 units in front of the default camera point, pitched -35 degrees
            // while keeping the camera's yaw and roll.
            Vector3 tableCardgameStartPosition =
                cameraPointTransform.position + cameraPointTransform.forward * 0.8f;
            transform.position = tableCardgameStartPosition;

            Quaternion cameraRotation = cameraPointTransform.rotation;

            Quaternion tableCardgameStartRotation = Quaternion.Euler(
                -35, cameraRotation.eulerAngles.y, cameraRotation.eulerAngles.z);
            transform.rotation = tableCardgameStartRotation;

            // The card is scaled to zero before it is shown, so it grows to full size with an
            // OutBack overshoot rather than flashing in.
            transform.localScale = Vector3.zero;
            gameObject.SetActive(true);

            Sequence zoomInAnimation = DOTween.Sequence();
            zoomInAnimation.Append(transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
            yield return zoomInAnimation.WaitForCompletion();

            yield return new WaitForSeconds(0.5f);

            Sequence tableTransitionAnimation = DOTween.Sequence();
            // Both moves are in local space. The card goes first to 2 units along local -z, then
            // to the parent origin in 0.2 s while its rotation returns to zero at the same time.
            Vector3 tableCardgamePosition = -(Vector3.forward * 2f);
            tableTransitionAnimation.Append(
                    transform.DOLocalMove(tableCardgamePosition, 0.5f))
                .Append(transform.DOLocalMove(Vector3.zero, 0.2f))
                .Join(transform.DOLocalRotate(Vector3.zero, 0.2f))
                .OnComplete(() =>
                {
                    AudioManager.instance.PlayOneShot(placementSound, transform.position);
                    // IsPlaced turns true only here, so CanInteract refuses signing while the card
                    // is still moving.
                    IsPlaced = true;
                    Singleton<GameInventories>.Instance.medicines.SetCanUseMedicines(true);
                    CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
                    CameraFocusPoint cameraFocusPoint =
                        cameraModule.GetFocusPoint(FixedCamera.FocusPointsType.OnTable);
                    cameraModule.SubscribeToMultiFocusPoint(cameraFocusPoint, focusObserver);
                });
        }

        /// <summary>
        /// Runs when the card is given to the patient. It does the same teardown as Hide but leaves
        /// the camera focus, the presenter and the cursor stack untouched.
        /// </summary>
        private void HandleSignFinished()
        {
            IsPlaced = false;
            CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();

            CameraFocusPoint cameraFocusPoint = cameraModule.GetFocusPoint(FixedCamera.FocusPointsType.OnTable);
            cameraModule.UnSubscribeToMultiFocusPoint(cameraFocusPoint, focusObserver);

            gameObject.SetActive(false);
        }
    }
}
