/*
 * Nudges the object away from the camera when it is clicked. It plays a one-shot sound at the
 * object's position and runs a DOTween position punch along the horizontal camera-to-object
 * direction. The _canPunch flag blocks new punches until the tween completes.
 */
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.InterationSystem
{
    public class InteractionPunch : MonoBehaviour, IDartsRaycastClickListener
    {
        [SerializeField] private bool _canPunch = true;
        [SerializeField] private float punchForce;
        [SerializeField] private float punchDuration;
        [SerializeField] private int punchVibrato;
        [SerializeField] private FMODUnity.EventReference clickSound;

        #region RUNTIME

        public void MouseClick()
        {
            if (!_canPunch) return;

            _canPunch = false;

            Transform _cameraTransform = GameModulesHandler.GameModules.GetModule<CameraModule>().Camera.transform;
            // The direction is not normalized, so the punch grows with distance from the camera.
            // For example, 3 units away with punchForce 0.1 gives a 0.3 offset.
            Vector3 dir = (transform.position - _cameraTransform.position);
            // Zeroing y keeps the punch horizontal whatever the camera height.
            dir.y = 0;
            AudioManager.instance.PlayOneShot(clickSound, transform.position);
            transform.DOPunchPosition(dir * punchForce, punchDuration, punchVibrato).OnComplete(() => _canPunch = true);
        }

        #endregion
    }
}
