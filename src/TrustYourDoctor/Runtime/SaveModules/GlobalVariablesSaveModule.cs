/*
 * A save module for global game state: flags, scribble flags, global variables, reputation and the
 * sheriff visit index. GetJsonSaveData copies current values from the live modules into these
 * fields and then calls the base serializer. On load, the properties rebuild containers from the
 * saved DTOs.
 */
using System;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Reputation;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class GlobalVariablesSaveModule : SaveModule
    {
        [SerializeField]
        private FlagsVariableContainer.DTO flagsSave;
        [SerializeField]
        private FlagsVariableContainer.DTO scribbles;
        [SerializeField]
        private GlobalVariables_DTO globalVariables;
        public int sheriffComeIndex;
        
        public FlagsVariableContainer Flags => FlagsVariableContainer.FromSave(flagsSave);
        public FlagsVariableContainer ScribbleFlags => FlagsVariableContainer.FromSave(scribbles);
        /// <summary>
        /// Creates an empty DTO on first access when none was loaded.
        /// </summary>
        public GlobalVariables_DTO GlobalVariables => globalVariables ??= new GlobalVariables_DTO();

        public override string GetJsonSaveData()
        {
            // The sheriff index is updated only when such a module exists; otherwise the value
            // loaded earlier is saved again.
            if (GameModulesHandler.GameModules.TryFindModule<ISheriffVisitModule>(out ISheriffVisitModule sheriffVisitModule))
            {
                sheriffComeIndex = sheriffVisitModule.SheriffVisitIndex;
            }
            // Without the variables module, the three DTO fields keep their previous values and
            // only an error is logged.
            if (!GameModulesHandler.GameModules.TryGetModule<GlobalGameVariablesModule>(out GlobalGameVariablesModule globalGameVariablesModule))
            {
                Debug.LogError($"GlobalVariables module not found");
            }
            else
            {
                flagsSave = globalGameVariablesModule.GetFlagsSaveDTO();
                scribbles = globalGameVariablesModule.GetScribblesSaveDTO();
                globalVariables = globalGameVariablesModule.GetGlobalVariablesSaveDTO();
            }
            if (GameModulesHandler.GameModules.TryGetModule<ReputationModule>(out ReputationModule reputationModule))
            {
                // Reputation is stored inside the global variables DTO rather than in a field of
                // its own.
                globalVariables.reputation = reputationModule.Reputation;
            }
            return base.GetJsonSaveData();
        }
    }
}
