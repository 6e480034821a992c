/*
 * Shows one codex scribble in its locked or unlocked look, following whether scribbleFlag is among
 * the global scribbles. Awake reads the current state and subscribes to the add and remove events.
 * Each state change toggles the two object groups and asks the parent CodexPageWidget to refresh.
 */
using System;
using System.Linq;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameModes;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.UI.CodexPageWidgets;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Scribbles
{
    public class Scribble : MonoBehaviour
    {
        [SerializeField] private string scribbleFlag;

        [SerializeField] private GameObject[] lockedStateObjects;
        [SerializeField] private GameObject[] unlockedStateObjects;

        private bool active;

        private CodexPageWidget _pageWidget;

        private void Awake()
        {
            // A CodexPageWidget parent is required, because SetState calls it, including the first
            // call made during Awake.
            _pageWidget = GetComponentInParent<CodexPageWidget>();
            var gameVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            gameVariablesModule.OnScribblesAdded += OnScribbleAdd;
            gameVariablesModule.OnScribblesRemoved += OnScribbleRemove;

            SetState(gameVariablesModule.HasScribbles(new[] { scribbleFlag }));
        }

        private void OnScribbleAdd(string[] argFlags)
        {
            // The active check skips a flag that is already unlocked, so a repeated add causes no
            // extra page refresh.
            if (!active && argFlags.Contains(scribbleFlag))
            {
                SetState(true);
            }
        }

        private void OnScribbleRemove(string[] argFlags)
        {
            if (active && argFlags.Contains(scribbleFlag))
            {
                SetState(false);
            }
        }

        /// <summary>
        /// Locked objects are shown exactly when unlocked ones are hidden.
        /// </summary>
        private void SetState(bool unlockedState)
        {
            active = unlockedState;

            foreach (var o in lockedStateObjects)
            {
                o.SetActive(!active);
            }

            foreach (var o in unlockedStateObjects)
            {
                o.SetActive(active);
            }

            _pageWidget.OnUpdate();
        }
    }
}
