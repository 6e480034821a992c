/*
 * Moves the medical pencil between a resting pose and a focused pose when the card is clicked, and
 * reports this object to the camera module as the observer at the table focus point. MouseClick
 * checks the card view, the camera module and IsFocused before it calls Focus. Focus and UnFocus
 * set IsFocused, arm or disarm the MedicalPencil, switch raycast blocking on the canvas group, and
 * tween the pencil's position and rotation over 0.3 seconds.
 */
using MibeFen.com.MiteZa.Common.Miscellaneous;
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.ListPaper;
using UnityEngine;

namespace TrustYourDoctor.Runtime.MedicineCard
{
    public class MedicalCardFocusObserver : MonoBehaviour, IMultiFocusPointObserver, IDartsRaycastClickListener
    {
        [Header("References")] 
        [SerializeField] private MedicineCardView view;
        [SerializeField] private MedicalPencil medicalPencil;
        
        [Header("Focus Objects")] 
        [SerializeField] private GameObject medicalCardObject;
        [SerializeField] private GameObject medicalPencilObject;

        [Header("Focus Points")] 
        [SerializeField] private Transform cardUnFocusPoint;
        [SerializeField] private Transform cardFocusPoint;
        [Header("Canvas")]
        public CanvasGroup canvasGroup;
        [Space]
        [SerializeField] private Transform pencilUnFocusPoint;
        [SerializeField] private Transform pencilFocusPoint;
        
        
        /// <summary>
        /// Constant priority value required by IMultiFocusPointObserver; it is always 0 here.
        /// </summary>
        public int orderInPriority => 0;
        public bool IsFocused { get; set; }

        public void Focus()
        {
           IsFocused = true;
            medicalPencil.Activate();
            // Raycast blocking is on only while focused, so the card's canvas group takes pointer
            // hits only in that state.
            canvasGroup.blocksRaycasts = true;
            medicalPencilObject.transform.DOMove(pencilFocusPoint.position, 0.3f);
            medicalPencilObject.transform.DORotate(pencilFocusPoint.rotation.eulerAngles, 0.3f);
        }

        public void UnFocus()
        {
            IsFocused = false;
            medicalPencil.OnDeactivate();
            canvasGroup.blocksRaycasts = false;
            medicalPencilObject.transform.DOMove(pencilUnFocusPoint.position, 0.3f);
            medicalPencilObject.transform.DORotate(pencilUnFocusPoint.rotation.eulerAngles, 0.3f);
        }

        public void MouseClick()
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            if (!view.CanInteract()) return;
            // These checks run before Focus, so a click while already focused, or while this is
            // the camera's only observer, neither restarts the tweens nor notifies the camera
            // again.
            if (cameraModule.IsOnlyObserver(this)) return;
            if (IsFocused) return;

            Focus();
            // Focus runs before the notification, so IsFocused is already true when other
            // observers are told about the table focus point.
            var point = cameraModule.GetFocusPoint(FixedCamera.FocusPointsType.OnTable);
            cameraModule.NotifyMultiFocusPointObservers(point, this);
        }
    }
}
