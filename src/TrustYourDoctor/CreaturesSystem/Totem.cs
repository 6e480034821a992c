/*
 * Base totem tied to one creature. It turns half a turn around its vertical axis and back with
 * tweens, plays its warning steps as a coroutine, and exposes its activation effect, eyes emission
 * and a camera focus point found from the creature key. Its tweens target the component, so
 * destroying it kills them.
 */
using System;
using System.Collections;
using MiteZa.Extensions;
using MiteZa.GameModules;
using DG.Tweening;
using FMODUnity;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.VFX;
using UnityEngine;

namespace TrustYourDoctor.CreaturesSystem
{
    public class Totem : MonoBehaviour
    {
        [SerializeField]
        protected TotemSequence totemSequenceData;

        [SerializeField]
        private CreatureInfo creatureInfo;
        [SerializeField]
        public EventReference speakSound;
        
        protected Vector3 startAngle;
        protected EmissionController _emissionController;

        [SerializeField]
        protected VfxController activationEffect;

        [SerializeField]
        protected EventReference rotationSound;

        public CreatureInfo CreatureInfo => creatureInfo;
        public VfxController ActivationEffect => activationEffect;
        public EmissionController EyesEmissionControl => _emissionController;
        /// <summary>
        /// The focus point name is the lower-cased creature key followed by _totem, so a key of
        /// Shade looks up shade_totem.
        /// </summary>
        public CameraFocusPoint FocusPoint => GameModulesHandler.GameModules.GetModule<CameraModule>().GetFocusPoint($"{creatureInfo.creatureKey.ToLower()}_totem");

        protected virtual void Awake()
        {
            // Without a creatures module the component removes itself; Destroy(this) removes only
            // this component, not the game object.
            if (!GameModulesHandler.GameModules.TryGetModule<CreaturesModule>(out _))
            {
                Destroy(this);
                return;
            }

            if (_emissionController == null)
            {
                _emissionController = GetComponentInChildren<EmissionController>();
            }
            
            // The rotation recorded at Awake is the reference for both rotations, so repeated
            // calls always reach the same two orientations instead of accumulating.
            startAngle = transform.rotation.eulerAngles;
        }

        protected virtual void OnDestroy()
        {
            // Kills every tween whose target is this component, which both rotation methods set
            // through SetTarget.
            DOTween.Kill(this);
        }

        public Tween RotateToFace()
        {
            AudioManager.instance.PlayOneShot(rotationSound, transform.position);
            
            return transform.DORotate(new Vector3(startAngle.x, startAngle.y + 180f, startAngle.z), 0.35f).SetTarget(this);
        }
        
        public Tween RotateToBack()
        {
            AudioManager.instance.PlayOneShot(rotationSound, transform.position);
            
            return transform.DORotate(startAngle, 1).SetTarget(this);
        }

        public virtual void DoSpawnWarning(Action onEnd)
        {
            StartCoroutine(E_DoWarning(onEnd));
        }

        protected virtual IEnumerator E_DoWarning(Action onEnd)
        {
            foreach (var step in totemSequenceData.totemWarningSteps)
            {
                foreach (var action in step.stepStartActions)
                {
                    action.ProcessAction();
                }
                
                yield return step.stepSequence.E_Seq();

                foreach (var action in step.stepEndAction)
                {
                    action.ProcessAction();
                }
            }
            
            // Invoked after all warning steps, including when there are none.
            onEnd?.Invoke();
        }
    }
}
