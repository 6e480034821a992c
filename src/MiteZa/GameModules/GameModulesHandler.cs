/*
 * Static home of two module containers: GlobalModules, filled by AddGlobalModules, and
 * GameModules, filled from a game mode for gameplay. The manager's per-frame calls arrive here.
 * Tick and GUI go to the gameplay container first, then the global one, while gizmos reach only
 * the gameplay container. Both containers exist from type initialization, before any method runs.
 */
using System;
using MiteZa.AnalyticsModule;
using MiteZa.BririVel;
using MiteZa.Common;
using MiteZa.Common.Profile;
using MiteZa.Core.GameCursor;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.Runtime.Achievements;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.Dlc;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Settings;

namespace MiteZa.GameModules
{
    public static class GameModulesHandler
    {
        /// <summary>
        /// Registration order is Start order, because the container starts modules in list order.
        /// ProfileModule comes first, so the profile name that SaveUtils needs for its paths is set
        /// before later modules start.
        /// </summary>
        public static void AddGlobalModules()
        {
            AddGlobalModule(typeof(ProfileModule));
            AddGlobalModule(typeof(InputModule));
            AddGlobalModule(typeof(SaveManager));
            AddGlobalModule(typeof(LocalizationModule));
            AddGlobalModule(typeof(SettingsGameModule));
            AddGlobalModule(typeof(CursorModule));
            AddGlobalModule(typeof(UIModule));
            AddGlobalModule(typeof(GameStatesModule));   
            AddGlobalModule(typeof(AnalyticsGameModule));
            AddGlobalModule(typeof(global::TrustYourDoctor.Runtime.SaveMap.SavesMapGameModule));
            AddGlobalModule(typeof(DlcModule));
            AddGlobalModule(typeof(AchievementsModule));
            AddGlobalModule(typeof(TerminalModule));
        }
        
        /// <summary>
        /// Always throws; gameplay modules come from the overload that takes a game mode.
        /// </summary>
        public static void AddModulesForGameplay()
        {
            throw new NotSupportedException();
        }
        
        public static void AddModulesForGameplay(global::TrustYourDoctor.Core.GameModes.GameMode argGameMode)
        {
            // Goes through AddModule, so each module raises OnModuleAdded and can satisfy pending
            // AwaitModule callers.
            foreach (var gameModule in argGameMode.GenerateGameModules())
            {
                GameModules.AddModule(gameModule);
            }
        }
        
        public static GameModule AddGlobalModule(Type type)
        {
            return GlobalModules.AddModule(type);
        }

        public static GameModule AddGameModule(Type type)
        {
            return GameModules.AddModule(type);
        }

        public static void TickModules()
        {
            GameModules.Tick();
            GlobalModules.Tick();
        }
        
        public static void ModulesGUI()
        {
            GameModules.OnGUI();
            GlobalModules.OnGUI();
        }
        
        public static void ModulesGizmos()
        {
            GameModules.DrawGizmos();
        }
        
        public static GameModuleContainer GameModules { get; } = new GameModuleContainer();
        public static GameModuleContainer GlobalModules { get; } = new GameModuleContainer();
    }
}
