/*
 * A MonoBehaviour base for views that trigger their anomaly when out of sight. OnActivate fires
 * when the object becomes invisible to the camera, when it is already invisible at Start, or when
 * the patience timer elapses.
 */
using System;
using MiteZa.Extensions;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    public abstract class VisibilityAnomalyView : MonoBehaviour
    {
        [SerializeField] 
        private float patienceTimer = 10;
        public Action OnActivate;

        public abstract VisibilityAnomalyProvider.Controller GetAnomalyController(VisibilityAnomalyProvider anomalyProvider);

        private void Start()
        {
            if (!gameObject.IsVisibleByFrustum(GameModulesHandler.GameModules.GetModule<CameraModule>().Camera))
                OnBecameInvisible();
            if (patienceTimer > 0)
            {
                // The timer draws a RandomAround(0.2f) value from patienceTimer; a value of zero
                // or less disables the timer.
                this.DoAfterTime(patienceTimer.RandomAround(0.2f), () =>
                {
                    // Checks that the view still exists and that a callback is still set, since
                    // the callback may already have fired and been cleared.
                    if(this && OnActivate != null) OnActivate();
                });
            }
        }

        private void OnBecameInvisible()
        {
            OnActivate?.Invoke();
        }

        public abstract void SetVisible(bool visible);
    }
}
