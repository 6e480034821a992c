using System.Linq;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TMPro;
using TrustYourDoctor.Cheats;
using TrustYourDoctor.Core.GameVariables;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    /// <summary>
    /// Shows a cheats window whose buttons mirror the cheats of the keyboard cheats module. While
    /// the window is open with a Context, game time is frozen. On deactivation, time is restored
    /// from Context.cachedTimeScale. Each cheat runs from its button, after which every button's
    /// label and visibility are rebuilt from the cheats' current state.
    /// </summary>
    public class CheatsWindowWidget : Widget
    {
        private class CheatUiEntry
        {
            public Cheat cheat;
            public CheatButton cheatButton;
        }
        
        [SerializeField] private CheatButton buttonTemplate;
        [SerializeField] private Button closeButton;
        
        [SerializeField] private TMP_InputField flagsInput;
        [SerializeField] private Button addFlagsButton;
        
        /// <summary>
        /// Built once per context set, with one entry per cheat. Buttons are created lazily during
        /// refresh.
        /// </summary>
        private CheatUiEntry[] cheatsUi;

        protected override void OnContextSet()
        {
            base.OnContextSet();
            
            if (ContextObject is Context context)
            {
                // Freezes time only when the context is a Context. OnDeactivate restores time
                // under the same condition, from the value the caller cached in it.
                Time.timeScale = 0;
            }
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(Close);
            SetCheatButtons();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            
            if (ContextObject is Context context)
            {
                Time.timeScale = context.cachedTimeScale;
            }
        }

        private void SetCheatButtons()
        {
            KeyboardCheatsModule keyboardCheats = GameModulesHandler.GameModules.GetModule<KeyboardCheatsModule>();
            cheatsUi = keyboardCheats.cheats.Select(c => new CheatUiEntry()
            {
                cheat = c
            }).ToArray();
            
            RefreshCheatsUI();
        }
        
        private void RefreshCheatsUI()
        {
            foreach (var cheatEntry in cheatsUi)
            {
                if (cheatEntry.cheat.IsAvailable)
                {
                    // Unity's bool conversion treats a destroyed button as missing. A cheat that
                    // becomes available again after its button was destroyed gets a fresh copy of
                    // the template under the template's parent.
                    if (cheatEntry.cheatButton == false)
                    {
                        cheatEntry.cheatButton = Instantiate(buttonTemplate, buttonTemplate.transform.parent);
                    }
                    cheatEntry.cheatButton.gameObject.SetActive(true);
                    
                    // Removing the listeners first keeps repeated refreshes from stacking several
                    // Execute calls on one button.
                    cheatEntry.cheatButton.button.onClick.RemoveAllListeners();
                    cheatEntry.cheatButton.button.onClick.AddListener(() =>
                    {
                        Execute(cheatEntry.cheat);
                    });
                    cheatEntry.cheatButton.label.text = cheatEntry.cheat.GetStateDescription();
                }
                else
                {
                    if (cheatEntry.cheatButton)
                    {
                        // Only the GameObject is destroyed, and the entry keeps its reference.
                        Destroy(cheatEntry.cheatButton.gameObject);
                    }
                }
            }
        }

        private void Execute(Cheat cheat)
        {
            cheat.ExecuteCheat();
            RefreshCheatsUI();
        }

        private void Close()
        {
            var uiManager = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiManager.HideWidgetAtOnce(key);
        }

        public void _AddFlags()
        {
            // Splits on commas without trimming. "a,b" gives ["a","b"], "a, b" gives ["a"," b"],
            // and empty input gives one empty string.
            var flags = flagsInput.text.Split(',');
            Debug.Log("Add flags: " + flagsInput.text);
            flagsInput.text = string.Empty;
            GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().AddFlags(flags);
        }
        
        public class Context
        {
            public float cachedTimeScale;
        }
    }
}
