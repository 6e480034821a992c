/*
 * Drives a vile shader effect over a set of materials and detail objects. The effect is started
 * directly, such as by ToolBox, or when a creature listed in activateWithCreature is activated,
 * and it ends when such a creature is deactivated. Starting sets isActive, raises OnStart, shows
 * the details and ramps the _VileValue float on each material upward over about two seconds.
 * Ending raises OnStop, hides the details and ramps the value back down. On destroy the object
 * unsubscribes and resets the float to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiteZa.GameModules;
using Evdevel.Extensions;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Level.VileEffect
{
    public class VileObject : MonoBehaviour
    {
        [SerializeField] private Material[] vileMaterials = Array.Empty<Material>();
        [SerializeField] private VileDetail[] vileDetails = Array.Empty<VileDetail>();

        public event Action OnStart;
        public event Action OnStop;

        /// <summary>
        /// Set by StartVileEffect and cleared by EndVileEffect. ToolBox reads it to exclude this
        /// point's tool.
        /// </summary>
        [GUIDisable] public bool isActive;

        public List<CreatureInfo> activateWithCreature;
        
        private void Start()
        {
            var creatureEvents = GameModulesHandler.GameModules.GetModule<EventGameModule>().CreaturesEventBus;
            creatureEvents.OnCreatureActivated += OnCreatureActivated;
            creatureEvents.OnCreatureDectivated += OnCreatureDeactivated;
        }

        private void OnCreatureActivated(Creature argCreature)
        {
            // Membership is checked against the creature's info, so any creature sharing a listed
            // CreatureInfo triggers the effect.
            if (activateWithCreature.Contains(argCreature.creatureInfo))
            {
                StartVileEffect();   
            }
        }

        private void OnCreatureDeactivated(Creature argCreature)
        {
            if (activateWithCreature.Contains(argCreature.creatureInfo))
            {
                EndVileEffect();   
            }
        }

        public void StartVileEffect()
        {
            isActive = true;
            StartCoroutine(EStart());   
        }

        public void EndVileEffect()
        {
            // The hide sequence runs only when the effect was active, so repeated ends, or an end
            // without a start, do not replay it.
            if (isActive)
            {
                StartCoroutine(EEnd());   
            }

            isActive = false;
        }
        
        private IEnumerator EStart()
        {
            OnStart?.Invoke();
            
            foreach (var detail in vileDetails)
            {
                detail.ShowDetail();
            }

            var startTime = Time.time;
            while (true)
            {
                // Elapsed time is mapped through Normalized over the 0 to 2 second range and used
                // as the shader value.
                var lerp = (Time.time - startTime).Normalized(0f, 2f);

                foreach (var material in vileMaterials)
                {
                    material.SetFloat("_VileValue", lerp);    
                }
                
                // The value is written before this check, so the last write uses a time just past
                // two seconds.
                if(Time.time - startTime > 2f) break;
                
                yield return null;
            }
        }
        
        private IEnumerator EEnd()
        {
            OnStop?.Invoke();
            
            foreach (var detail in vileDetails)
            {
                detail.HideDetail();
            }

            var startTime = Time.time;
            while (true)
            {
                var lerp = (Time.time - startTime).Normalized(0f, 2f);

                foreach (var material in vileMaterials)
                {
                    // Uses 1 minus the ramp, so the end sequence mirrors the start sequence.
                    material.SetFloat("_VileValue", 1-lerp);    
                }
                
                if(Time.time - startTime > 2f) break;
                
                yield return null;
            }
        }

        private void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var events))
            {
                var creatureEvents = events.CreaturesEventBus;
                creatureEvents.OnCreatureActivated -= OnCreatureActivated;
                creatureEvents.OnCreatureDectivated -= OnCreatureDeactivated;   
            }
            
            // Resets every material so none keeps a partial vile value after this object is gone.
            foreach (var material in vileMaterials)
            {
                material.SetFloat("_VileValue", 0f);    
            }
        }
    }
}
