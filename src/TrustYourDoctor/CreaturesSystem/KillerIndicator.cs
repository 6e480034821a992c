/*
 * Shows a tentacle graphic while an activated killer creature reports a value at or above a
 * threshold, and hides it when the value drops below. It subscribes to each killer's value changes
 * when the killer activates. Light switches set the tentacle material's alpha and its shadow
 * casting. Showing plays a grow animation followed by a looping idle. Hiding plays the grow
 * animation in reverse, then clears the tracks and deactivates the tentacle object.
 */
using System.Collections;
using MiteZa.GameModules;
using Spine;
using Spine.Unity;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.Rendering;
using AnimationState = Spine.AnimationState;

namespace TrustYourDoctor.CreaturesSystem
{
    public class KillerIndicator : MonoBehaviour
    {
        private static readonly int ColorKey = Shader.PropertyToID("_Color");
        public static bool TentaclesAlwaysVisible = false;
        
        [Range(0,1)]
        [SerializeField] private float valueThreshold;
        /// <summary>
        /// Records whether the visuals should be shown. The value handler compares it with the
        /// threshold, so repeated values on the same side of the threshold trigger nothing.
        /// </summary>
        [SerializeField, GUIDisable] private bool isActive;
        
        [Header("Graphic")]
        [SerializeField] private SkeletonAnimation tentacle;
        [SerializeField] private string growAnimName = "animation4";
        [SerializeField] private string idleAnimName = "animation5";

        private Spine.Animation growAnim;
        private Spine.Animation idleAnim;

        private void Awake()
        {
            var data = tentacle.SkeletonDataAsset.GetSkeletonData(true);
            
            idleAnim = data.FindAnimation(idleAnimName);
            growAnim = data.FindAnimation(growAnimName);
        }

        private void OnEnable()
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            
            eventModule.CreaturesEventBus.OnCreatureActivated += OnCreatureActivated;
            eventModule.CreaturesEventBus.OnCreatureDectivated += OnCreatureDeactivated;
            eventModule.LightingEventBus.OnLightSwitch += OnLightsSwitch;
        }

        private void OnDisable()
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            
            eventModule.CreaturesEventBus.OnCreatureActivated -= OnCreatureActivated;
            eventModule.CreaturesEventBus.OnCreatureDectivated -= OnCreatureDeactivated;
            eventModule.LightingEventBus.OnLightSwitch -= OnLightsSwitch;
        }

        private void OnCreatureActivated(Creature argCreature)
        {
            // Only killer creatures feed the indicator; if several are active, each one's value
            // changes drive the same visuals.
            if (argCreature is not KillerCreature killer) return;
            killer.OnValueChanged += OnKillerValueChanged;
        }

        private void OnCreatureDeactivated(Creature argCreature)
        {
            if (argCreature is not KillerCreature killer) return;
            killer.OnValueChanged -= OnKillerValueChanged;
        }

        private void OnKillerValueChanged(float argValue)
        {
            // Example with a threshold of 0.5: a value of 0.6 while hidden shows the tentacle, 0.4
            // while shown hides it, and 0.6 while already shown does nothing.
            if (argValue >= valueThreshold && !isActive)
            {
                SetVisualsActive(true);
            }
            else if (argValue < valueThreshold && isActive)
            {
                SetVisualsActive(false);
            }
        }

        private void OnLightsSwitch(bool isLightsActive)
        {
            var alpha = GetAlphaValue(isLightsActive);
            var castingMode = isLightsActive ? ShadowCastingMode.On : ShadowCastingMode.Off;
            var meshRenderer = tentacle.GetComponent<MeshRenderer>();
            
            // The existing RGB is kept and only alpha changes. Reading material gives this
            // renderer its own material instance.
            var previous = meshRenderer.material.GetColor(ColorKey);
            var newColor = new Color(previous.r, previous.g, previous.b, alpha);
           
            meshRenderer.material.SetColor(ColorKey, newColor);
            meshRenderer.shadowCastingMode = castingMode;
        }
        
        private void SetVisualsActive(bool active)
        {
            isActive = active;
            StartCoroutine(ESetVisualActive());
        }

        private IEnumerator ESetVisualActive()
        {
            ToggleAnimation();
            // Waits one frame after toggling, then reapplies the communal lighting state so alpha
            // and shadow mode match the current lights.
            yield return null;
            OnLightsSwitch(GameModulesHandler.GameModules.GetModule<LightingGameModule>().GetCommunalState);
        }

        private float GetAlphaValue(bool isLit)
        {
            if (TentaclesAlwaysVisible) return 1;
            
            // Thresholds above 0.8 keep the tentacle fully opaque even in darkness; otherwise it
            // is visible only when lit.
            if (valueThreshold > 0.8f)
            {
                return 1;
            }

            return isLit ? 1 : 0;
        }
        
        private void ToggleAnimation()
        {
            if (isActive) 
            {
                var current = tentacle.AnimationState.GetCurrent(0);
                // The tentacle is already showing the idle or a shrink queued behind it, so
                // growing again is not needed.
                if (tentacle.gameObject.activeSelf && current != null && !current.Animation.Name.Equals(growAnimName))
                {
                    // A shrink queued behind a finishing idle is replaced by a looping idle.
                    if (current.Next != null) tentacle.AnimationState.SetAnimation(0, idleAnim, true);
                    return;
                }

                tentacle.gameObject.SetActive(true);
                // The value -100 marks that no grow animation was interrupted.
                var lastTime = -100f;

                if (current != null && current.Animation.Name.Equals(growAnimName))
                {
                    lastTime = current.TrackTime;
                } 

                tentacle.AnimationState.ClearTracks();

                current = tentacle.AnimationState.AddAnimation(0, growAnim, false, 0f);
                current.TimeScale = 0.65f;
                current.Reverse = false;
                if (lastTime > -100f)
                {
                    // Resumes growth from the point the reversed grow had reached. With a duration
                    // of 2 and a reverse track time of 0.5, growth restarts at 1.5.
                    current.TrackTime = growAnim.Duration - lastTime;
                }
                tentacle.Update(0);
                
                // Queued after the grow so the tentacle loops idle once it is fully grown.
                tentacle.AnimationState.AddAnimation(0, idleAnim, true, 0f);
                
            }
            else
            {
                if (!tentacle.gameObject.activeSelf) return;

                var current = tentacle.AnimationState.GetCurrent(0);
                
                if (current == null)
                {
                    tentacle.gameObject.SetActive(false);
                    return;
                }
                
                if (current.Animation.Name.Equals(growAnimName))
                {
                    // An interrupted grow is replaced by a reversed grow starting at the mirrored
                    // time, so the tentacle shrinks from where it was. Its completion hides the
                    // object.
                    var lastTime = current.TrackTime;
                    
                    tentacle.AnimationState.ClearTrack(0);
                    
                    current = tentacle.AnimationState.SetAnimation(0, growAnim, false);
                    current.TimeScale = 0.65f;
                    current.Reverse = true;
                    current.Complete += OnEnd;
                    current.TrackTime = growAnim.Duration - lastTime;
                } 
                else if (current.Animation.Name.Equals(idleAnimName))
                {
                    // The idle stops looping, so the reversed grow queued behind it starts when
                    // the current cycle ends, blending over half a second.
                    current.Loop = false;
                    
                    tentacle.AnimationState.Data.SetMix(idleAnim, growAnim, 0.5f);
                    
                    var reverseGrowth = tentacle.AnimationState.AddAnimation(0, growAnim, false, 0f);
                    reverseGrowth.TimeScale = 0.65f;
                    reverseGrowth.Reverse = true;
                    reverseGrowth.Complete += OnEnd;
                }
            }
        }
        
        private void OnEnd(TrackEntry trackEntry)
        {
            // Clearing the tracks before deactivating means the next show finds no current entry
            // and takes the full grow path.
            tentacle.AnimationState.ClearTracks();
            tentacle.gameObject.SetActive(false);
        }
    }
}
