/*
 * Hides a target object when it leaves the camera's view and reports this through onAnomaly;
 * ResetView shows the object again.
 */
using System;
using MiteZa.Extensions;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    public class FurnitureAnomalyView : MonoBehaviour
    {
        public Action onAnomaly;
        [NonSerialized]
        public GameObject target;
        /// <summary>
        /// Defaults to this object when no target is set.
        /// </summary>
        private GameObject Target => target ? target : gameObject;

        private void Start()
        {
            // An object that starts outside the camera frustum goes through the same hide path at
            // once.
            if(!gameObject.IsVisibleByFrustum(GameModulesHandler.GameModules.GetModule<CameraModule>().Camera))    
                OnBecameInvisible();
        }

        private void OnBecameInvisible()
        {
            Debug.Log("invis)");
            Target.SetActive(false);
            onAnomaly?.Invoke();
        }

        public void ResetView()
        {
            Target.SetActive(true);
        }
    }
}
