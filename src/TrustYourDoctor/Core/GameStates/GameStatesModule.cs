/*
 * Creates the game state machine on a persistent GameObject at Start, ticks it on each module
 * tick, and on End exits the current state and destroys the object. Every state change reapplies
 * mods. The static IsGameplay reports whether a gameplay state is active.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Mods;
using Unity.VisualScripting;
using UnityEngine;

namespace TrustYourDoctor.Core.GameStates
{
    public class GameStatesModule : GameModule
    {
        public GameStateMachine gameStateMachine;
        
        public static bool IsGameplay
        {
            get
            {
                // False when the global module is missing or its machine is unset or destroyed.
                if (GameModulesHandler.GlobalModules.TryGetModule<GameStatesModule>(out var gameStatesModule) && gameStatesModule.gameStateMachine)
                {
                    if (gameStatesModule.gameStateMachine.CurrentState is GameplayState gameplayState)
                    {
                        // Stays false while a gameplay state is on its way out.
                        return !gameplayState.ExitingGameplayState;
                    }
                }

                return false;
            }
        }


        public override void Start()
        {
            GameObject go = new GameObject("Game state machine");
            gameStateMachine = go.AddComponent<GameStateMachine>();
            gameStateMachine.CurrentStateChanged += _ => ModsContainer.ApplyMods();
            // Applied to the component, this makes Unity keep the component's whole GameObject
            // across scene loads.
            UnityEngine.Object.DontDestroyOnLoad(gameStateMachine);
        }

        public override void End()
        {
            if(gameStateMachine)
            {
                // Exit runs before the destroy so the active state still gets its exit hook.
                gameStateMachine.CurrentState?.Exit();
                UnityEngine.Object.Destroy(gameStateMachine.gameObject);
            }
        }

        public override void Tick()
        {
            gameStateMachine.Tick();
        }
    }
}
