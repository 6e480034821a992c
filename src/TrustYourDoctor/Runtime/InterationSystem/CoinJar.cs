/*
 * Shows the player's coin total as a pile of cash meshes. On Start it subscribes to coin changes
 * in the global variables module and also draws the current total once. Each change splits the
 * amount greedily over nominalValues in list order. The split is capped by how many cash renderers
 * exist, and one renderer is enabled per note with that nominal's material. Clicking plays the
 * coin VFX and blocks further clicks until the effect's completion callback runs. Hovering adds or
 * cancels this object's cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Runtime.VFX;
using UnityEngine;

namespace TrustYourDoctor.Runtime.InterationSystem
{
    public class CoinJar : MonoBehaviour, IDartsRaycastClickListener, IInteractable, IDartsRaycastMouseEnterListener,
        IDartsRaycastMouseExitListener
    {
        [SerializeField] private InteractionType interactionType;
        public InteractionType InteractionType => interactionType;

        [Serializable]
        private class Nominal
        {
            public int nominal;
            public Material material;
        }

        [SerializeField] private List<Nominal> nominalValues;
        [SerializeField] private List<MeshRenderer> _cashRenderers;

        private bool canPlayEffect = true;

        public bool CanInteract() => canPlayEffect;

        private void Start()
        {
            var globalVariables = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            globalVariables.OnCoinsChanged(OnCoinsChanged, false);
            // Draws the jar once at start, so it is right before any change event arrives.
            OnCoinsChanged(globalVariables.GetCoins());
        }

        /// <summary>
        /// Example with nominals [100, 50, 10], four renderers and 260 coins: the split gives
        /// {100:2, 50:1, 10:1}, so all four renderers are shown.
        /// </summary>
        private void OnCoinsChanged(int argCoinsCount)
        {
            Dictionary<int, int> cashes_count = new ();
            CalculateCashRecursive(argCoinsCount, 0, ref cashes_count);

            // Every renderer is hidden first, so notes left from a larger earlier total do not
            // stay visible.
            foreach (var _cashRenderer in _cashRenderers)
            {
                _cashRenderer.gameObject.SetActive(false);
            }

            int i = 0;
            foreach (var (nominalValue, count) in cashes_count)
            {
                for (int j = 0; j < count; j++)
                {
                    _cashRenderers[i].gameObject.SetActive(true);
                    Nominal value = nominalValues.First(x => x.nominal == nominalValue);
                    _cashRenderers[i].material = value.material;
                    i++;
                }
            }
        }

        /// <summary>
        /// Works through one nominal per call, starting at cashIndex, and accumulates note counts
        /// into argCashes.
        /// </summary>
        private void CalculateCashRecursive(int argMoney, int cashIndex, ref Dictionary<int, int> argCashes)
        {
            // Counts the notes already chosen, which is used to enforce the renderer limit.
            int currentCount = argCashes.Sum(x => x.Value);
            
            // Stops when the remaining money is below the last nominal in the list, or when every
            // renderer is already used.
            if(argMoney < nominalValues[^1].nominal || currentCount >= _cashRenderers.Count) 
                return;
            
            int value = argMoney / nominalValues[cashIndex].nominal;
            // Limits the count, so the total number of notes never exceeds the number of
            // renderers.
            int max = _cashRenderers.Count - currentCount;
            if (value > max)
                value = max;
            
            // Nominals that fit zero times are not recorded.
            if (value > 0)
                argCashes.Add(nominalValues[cashIndex].nominal, value);
            
            argMoney -= value * nominalValues[cashIndex].nominal;

            CalculateCashRecursive(argMoney, cashIndex+1, ref argCashes);
        }

        public void MouseClick()
        {
            if (!CanInteract())
                return;

            // The flag also drives CanInteract, so the jar reports itself as not interactable
            // while the effect plays.
            canPlayEffect = false;

            Singleton<EffectsManager>.Instance.coinVfx.PlayEffect(() => canPlayEffect = true);
        }

        public void MouseEnter()
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().AddCursor(this);
        }

        public void MouseExit()
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
        }
    }
}
