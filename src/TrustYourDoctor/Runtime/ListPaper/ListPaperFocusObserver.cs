/*
 * Moves a paper visual between resting and focused poses as an observer of the table focus point.
 * Start registers it with the camera module; a click notifies that point's observers with this one
 * chosen, and Focus and UnFocus then animate the visual, toggle its collider and set its canvas
 * sorting order. Focus and MouseClick do nothing while this is the point's only observer.
 */
using System.Collections;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;
using UnityEngine.Serialization;

namespace TrustYourDoctor.Runtime.ListPaper
{
    public class ListPaperFocusObserver : MonoBehaviour, IMultiFocusPointObserver, IDartsRaycastClickListener
    {
        [SerializeField] private float animationDuration = 0.3f;
        [SerializeField] private Transform visual;
        [SerializeField] private Transform visualFocusPoint;
        [SerializeField] private Transform visualUnFocusPoint;
        [SerializeField] private int order = 1;

        private Canvas _canvas;

        private void Start()
        {
            _canvas = GetComponentInChildren<Canvas>();
            CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            CameraFocusPoint point = cameraModule.GetFocusPoint(FixedCamera.FocusPointsType.OnTable);
            cameraModule.SubscribeToMultiFocusPoint(point, this);
        }

        private void OnDestroy()
        {
        }

        public int orderInPriority => order;
        public bool IsFocused { get; set; }

        public void Focus()
        {
            if (GameModulesHandler.GameModules.GetModule<CameraModule>().IsOnlyObserver(this))
            {
                return;
            }

            IsFocused = true;

            visual.DOLocalRotate(visualFocusPoint.localRotation.eulerAngles,
                    animationDuration)
                .SetEase(Ease.InQuad);
            _focusCoroutine = StartCoroutine(E_Focus());
            // The collider is off while focused, so the paper cannot be clicked again until
            // UnFocus re-enables it.
            GetComponent<Collider>().enabled = false;
        }

        private Coroutine _focusCoroutine;

        private IEnumerator E_Focus()
        {
            float t = 0;
            // Progress per second: a 0.3 duration gives about 3.33, so t reaches 1 after roughly
            // 0.3 seconds.
            float delta = 1f / animationDuration;
            Vector3 pos = visual.transform.localPosition;
            // Control point of a quadratic Bezier, halfway between start and target and shifted
            // half a unit against the visual's right direction so the path bows sideways.
            Vector3 middlePoint = (visualFocusPoint.localPosition + pos) / 2 - visual.transform.right * 0.5f;
            while (t <= 1)
            {
                t += Time.deltaTime * delta;
                Vector3 p = (1 - t) * ((1 - t) * pos + t * middlePoint)
                            + t * ((1 - t) * middlePoint + t * visualFocusPoint.localPosition);
                visual.transform.localPosition = p;
                yield return null;
            }

            // The last step can push t past 1, so the position snaps to the exact target; only
            // then is the canvas raised to 101.
            visual.transform.localPosition = visualFocusPoint.localPosition;
            _focusCoroutine = null;
            _canvas.sortingOrder = 101;
        }

        public void UnFocus()
        {
            // The sorting order drops to 99 even when not focused, before the early return.
            _canvas.sortingOrder = 99;
            if (!IsFocused)
            {
                return;
            }

            if (_focusCoroutine != null)
            {
                StopCoroutine(_focusCoroutine);
            }
            
            IsFocused = false;
            
            // Kills running tweens on the visual, such as the focus rotation, before starting the
            // return tweens, which take half the duration.
            visual.DOKill();
            visual.DOLocalMove(visualUnFocusPoint.localPosition, animationDuration / 2).SetEase(Ease.InQuad);
            visual.DOLocalRotate(visualUnFocusPoint.localRotation.eulerAngles, animationDuration / 2)
                .SetEase(Ease.InQuad);
            GetComponent<Collider>().enabled = true;
        }

        public void MouseClick()
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            if (cameraModule.IsOnlyObserver(this))
            {
                return;
            }

            if (IsFocused)
            {
                return;
            }
            
            var ot = cameraModule.GetFocusPoint(FixedCamera.FocusPointsType.OnTable);
            cameraModule.NotifyMultiFocusPointObservers(ot, this);
        }
    }
}
