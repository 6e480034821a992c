/*
 * Runs a rotatable dial of dose buttons in the codex, where value index n sits at angle n * step -
 * startOffset. The scroll wheel, gamepad up and down, the right stick and pointer dragging all
 * change the rotation and currentValue. Discrete moves, and the end of a free rotation, tween the
 * dial to the angle of currentValue and then raise the codex bus scroll event. The page is
 * refreshed on every visual change. Input is ignored while the codex module marks the circle not
 * interactable, which LockCircle toggles. Buttons for the medicine the current patient last used
 * stay highlighted until another is used or the visitor leaves.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using DG.Tweening;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.UI;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.UI.CodexPageWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class HumorsCircle : MonoBehaviour, IScrollHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IInteractable, IPointerEnterHandler,
        IPointerExitHandler, IMoveHandler, INavigationIntiator
    {
        [SerializeField] private HumorsButtonCreator buttonsContainer;
        [SerializeField] private InteractionType interactionType;
        [Space(10f)]
        [SerializeField] private RectTransform humors;
        [SerializeField] private RectTransform fullPaperRaycastBlock;
        [SerializeField] private float startOffset;
        [SerializeField] private float step;
        [SerializeField] private float dragSensitivity = 1f;

        [Header("Animation")]
        [SerializeField] private float animDuration = 0.1f;
        
        /// <summary>
        /// Buttons keyed first by illness category, then by dose.
        /// </summary>
        private Dictionary<IllnessCategory, Dictionary<int, HumorsCircleDoseButton>> buttons;
        /// <summary>
        /// Total button count; currentValue is kept between 0 and buttonsCount - 1.
        /// </summary>
        private int buttonsCount;
        private List<HumorsCircleDoseButton> highlightedButtons = new();
        
        private CodexPageWidget page;
        private int currentValue;
        private bool canGamepadNavigate;

        private CodexBookEventBus eventBus;

        /// <summary>
        /// False while the right stick has turned the dial without the final snap yet.
        /// </summary>
        private bool _externalRotationCompleted = true;

        public int CurrentValue => currentValue;

        private bool IsBlocked => !GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().isHumorsCircleInteractable;
        
        public Vector3 ValueToAngle(int argValue)
        {
            return new Vector3(0, 0, argValue * step - startOffset);
        }

        private int GetCurrentValueFromRotation()
        {
            // Example with step 30 and startOffset 15: z = 50 gives 65 / 30 ≈ 2.17, rounded to 2;
            // z = 350 gives 365 / 30 ≈ 12.17, so 12, which wraps to 0 with 12 buttons. The extra
            // startOffset terms cancel, and localEulerAngles.z lies in [0, 360), so the result is
            // not negative.
            return Mathf.RoundToInt((Mathf.Round((humors.localEulerAngles.z + startOffset) / step) * step  - startOffset + startOffset) / step) % buttonsCount;
        }

        private void Start()
        {
            page = GetComponentInParent<CodexPageWidget>();

            var eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();

            eventBus = eventGameModule.CodexBookEventBus;
            
            var allButtons = buttonsContainer.Buttons;
            buttonsCount = allButtons.Length;

            // ToDictionary throws if two buttons in one category share a dose.
            buttons = allButtons.GroupBy(b => b.IllnessCategory)
                .ToDictionary(
                    b => b.Key,
                    b => b.ToDictionary(_groupedButton => _groupedButton.Dose));

            eventGameModule.ProcessGenerationEventBus.OnProcessStart += OnProcessStarted;
            eventGameModule.VisitorEventBus.VisitorLeft += OnVisitorLeft;

            // A patient already being treated when the dial starts gets its last used medicine
            // highlighted and is subscribed directly, because OnProcessStarted only catches
            // processes that start later.
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess process))
                if (process.Visitor is PatientModel patient)
                {
                    var medicinesUsed = patient.TreatmentModel.treatmentStoryModel.UsedSlots;
                    if (medicinesUsed > 0)
                        OnMedicineUsed(patient.TreatmentModel.treatmentStoryModel.GetSlot(medicinesUsed - 1).medicine);
                    patient.TreatmentModel.OnMedicineUsed += OnMedicineUsed;
                }

            // Snaps the dial to the angle of currentValue with no completion callback.
            DoSelectDoseWithAnimation(ValueToAngle(currentValue), null);

            // Clicks on pixels with alpha below 0.1 pass through the dial image.
            GetComponent<Image>().alphaHitTestMinimumThreshold = 0.1f;

            eventGameModule.InputsEventBus.OnRotateHumorCircle += OnExternalRotate;

        }

        #region INavigationIntiator Implementation
        
        public void Focus()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            
            inputModule.UINavigation.RegisterNavigator(this);
            // Gamepad moves and right stick rotation are accepted only while this flag is set.
            canGamepadNavigate = true;
        }
        public void UnFocus()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            
            inputModule.UINavigation.UnregisterNavigator(this);
            canGamepadNavigate = false;
        }

        #endregion
        
        #region Visitor Callbacks

        private void OnVisitorLeft(IVisitor argVisitor)
        {
            UnhighlightButtons();
        }

        private void OnProcessStarted(VisitorProcess argProcess)
        {
            if (argProcess.Visitor is PatientModel patientModel)
                patientModel.TreatmentModel.OnMedicineUsed += OnMedicineUsed;
        }

        /// <summary>
        /// Each new medicine replaces the previous highlights; for a mixed medicine, only
        /// components with a positive value and a category that tests true are highlighted.
        /// </summary>
        private void OnMedicineUsed(Medicine argMedicine)
        {
            if (argMedicine is MainMedicine mainMedicine)
            {
                UnhighlightButtons();
                HighlightButton(mainMedicine.illnessCategory, mainMedicine.value);
            }
            else if (argMedicine is MixedMedicine mixedMedicine)
            {
                UnhighlightButtons();
                foreach (var medicine in mixedMedicine.medicines)
                    if (medicine.illnessCategory && medicine.value > 0)
                        HighlightButton(medicine.illnessCategory, medicine.value);
            }
        }

        private void HighlightButton(IllnessCategory category, int dose)
        {
            // Unknown category and dose pairs are ignored, and a button that is already
            // highlighted is not added twice.
            if (buttons.TryGetValue(category, out var doses) && doses.TryGetValue(dose, out var button) && !highlightedButtons.Contains(button))
            {
                highlightedButtons.Add(button);
                button.SetHighlight(true);
                page.OnUpdate();
            }
        }

        private void UnhighlightButtons()
        {
            foreach (var highlightedButton in highlightedButtons)
                highlightedButton.SetHighlight(false);
            page.OnUpdate();
            // The page is refreshed with every button already switched off, before the list is
            // cleared.
            highlightedButtons.Clear();
        }
        
        #endregion
        
        #region Rotation
        
        private void DoSelectDoseWithAnimation(Vector3 rotation, TweenCallback onUpdateEnd)
        {
            // Kills any running tween on the dial, so a new target replaces it instead of
            // competing with it.
            humors.DOKill();
            
            humors
                .DORotate(rotation, animDuration)
                .OnUpdate(() => page.OnUpdate())
                .OnComplete(onUpdateEnd);
        }

        public void DoSelectDoseNoAnimation(IllnessCategory category, int dose)
        {
            // The index is category.Id * maxSymptomValue + dose; for example, Id 2,
            // maxSymptomValue 4 and dose 1 give 9. The dial jumps there with no tween and no
            // scroll event.
            TreatmentParameter parameters = GameModulesHandler.GameModules.GetModule<TreatmentModule>().TreatmentParameters;
            var newValue = category.Id * parameters.maxSymptomValue + dose;
            currentValue = newValue;

            humors.rotation = Quaternion.Euler(ValueToAngle(currentValue));
            page.OnUpdate();
        }

        public void LockCircle(bool locked)
        {
            GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().isHumorsCircleInteractable = !locked;
        }
        
        #endregion

        /// <summary>
        /// Wraps by one position only: any value below zero becomes the last index, and any value
        /// at or past buttonsCount becomes 0, so +3 from index 11 of 12 lands on 0.
        /// </summary>
        private void WrapCurrentValue()
        {
            if (currentValue < 0)
            {
                currentValue = buttonsCount - 1;
            }
            else if (currentValue >= buttonsCount)
            {
                currentValue = 0;
            }
        }

        private void ScrollWheel(int argDelta)
        {
            if (IsBlocked)
            {
                return;
            }

            currentValue += argDelta;
            WrapCurrentValue();

            DoSelectDoseWithAnimation(new Vector3(0f, 0f, currentValue * step - startOffset), eventBus.InvokeHumorCircleScroll);
        }

        public Behaviour FirstSelectableObject => this;
        
        public void OnMoveToBack()
        {
            canGamepadNavigate = false;
        }
        public void OnMoveToFront()
        {
            canGamepadNavigate = true;
        }


        public void OnMove(AxisEventData eventData)
        {
            if (!canGamepadNavigate)
            {
                return;
            }
            
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();

            // Up and down moves count only in the gamepad input regime, each stepping by one;
            // other directions are ignored.
            if (inputModule.InputRegimeManager.CurrentInputRegime != InputRegime.Gamepad)
            {
                return;
            }

            switch (eventData.moveDir)
            {
                case MoveDirection.Up:
                    ScrollWheel(1);
                    break;
                case MoveDirection.Down:
                    ScrollWheel(-1);
                    break;
            }
        }


        // IHasInteractionType Block
        public InteractionType InteractionType => interactionType;

        public bool CanInteract()
        {
            return !IsBlocked;
        }
        

        // IScrollHandler Block
        public void OnExternalRotate(Vector2 rightStickValue)
        {
            // Input that is blocked, zero, or points the stick straight up or down ends a free
            // rotation; if one was in progress, the dial snaps once to currentValue and the scroll
            // event fires.
            if (!canGamepadNavigate || IsBlocked || rightStickValue == Vector2.zero || Vector2.SignedAngle(Vector2.up, rightStickValue) == 0 || Vector2.SignedAngle(Vector2.up, rightStickValue) == 180)
            {
                if(!_externalRotationCompleted)
                {
                    _externalRotationCompleted = true;

                    DoSelectDoseWithAnimation(new Vector3(0f, 0f, currentValue * step - startOffset), eventBus.InvokeHumorCircleScroll);
                }
                
                return;
            }

            // The stick's angle from up, times 0.0055555557 * 270, gives degrees per second:
            // pointing right (-90) turns about -135 per second, and left about +135.
            float angle = Vector2.SignedAngle(Vector2.up, rightStickValue) * 0.0055555557f * 270 * Time.deltaTime;

            humors.Rotate(0f, 0f, angle);
            page.OnUpdate();

            _externalRotationCompleted = false;

            // currentValue follows the nearest position while turning, ready for the snap when the
            // stick is released.
            currentValue = GetCurrentValueFromRotation();
        }

        public void OnScroll(PointerEventData eventData)
        {
            // The cast truncates the scroll delta, so a y of 0.5 gives 0 and only re-snaps the
            // current value and fires the event.
            ScrollWheel((int)eventData.scrollDelta.y);
        }

        // IBeginDragHandler Block
        private bool isDragging = false;
        private Vector2? previousPointerPosition;
        private float accumulatedAngle = 0f;

        // bool value for continous dragging
        private bool dragState = false;

        public void OnBeginDrag(PointerEventData eventData)
        {
            if(IsBlocked)
            {
                return;
            }
            
            isDragging = true;
            dragState = true;
            // The raycast block is shown for the length of the drag and serves as the rect in
            // which pointer positions are measured.
            fullPaperRaycastBlock.gameObject.SetActive(true);

            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                fullPaperRaycastBlock,
                eventData.position,
                eventData.pressEventCamera,
                out var lcur);

            previousPointerPosition = lcur;
            accumulatedAngle = 0f;
        }

        // IDragHandler Block
        public void OnDrag(PointerEventData eventData)
        {
            if (!isDragging)
                return;
            
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                            fullPaperRaycastBlock,
                            eventData.position,
                            eventData.pressEventCamera,
                            out var lcur);

            if (!previousPointerPosition.HasValue)
            {
                previousPointerPosition = lcur;
                return;
            }

            // Получаем центр rect transform fullPaperRaycastBlock
            var center = fullPaperRaycastBlock.rect.center;

            // Преобразуем начальную и текущую точки относительно центра rect
            var from = previousPointerPosition.Value - center;
            // Example: a pointer moving from (100, 0) to (0, 100) around the centre is a +90
            // degree turn before dragSensitivity is applied.
            var to = lcur - center;

            // Вычисляем угол между векторами для настройки угла вращения на основе коэффициента чувствительности
            float delta = Vector2.SignedAngle(from, to) * dragSensitivity;

            // Поворачиваем на полученный угол
            humors.Rotate(0f, 0f, delta);
            page.OnUpdate();

            // Each drag step is measured from the last point, so the dial follows the pointer in
            // small increments.
            previousPointerPosition = lcur;
        }

        // IEndDragHandler Block
        public void OnEndDrag(PointerEventData eventData)
        {
            isDragging = false;
            dragState = false;
            fullPaperRaycastBlock.gameObject.SetActive(false);

            // The drag ends by snapping to the nearest value, with the scroll event fired after
            // the tween.
            currentValue = GetCurrentValueFromRotation();

            DoSelectDoseWithAnimation(new Vector3(0f, 0f, currentValue * step - startOffset), eventBus.InvokeHumorCircleScroll);

            // A drag that ended outside the dial drops the cursor that OnPointerExit kept during
            // the drag.
            if(!pointerOverThis)
            {
                GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
            }
        }

        // IPointerEnterHandler, IPointerExitHandler Block

        private bool pointerOverThis = false;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover is recorded even when blocked, so OnEndDrag knows whether the pointer is still
            // over the dial.
            pointerOverThis = true;

            if (IsBlocked)
            {
                return;
            }
            
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().AddCursor(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // During a drag, the cursor is kept when the pointer leaves the dial.
            if(!dragState)
            {
                GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
            }

            pointerOverThis = false;
        }
    }
}
