/*
 * Event action that changes the endless score by a fixed amount through InfinityModule, and does
 * nothing when no such module is registered.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;

namespace TrustYourDoctor.Runtime.EndlessMode
{
    [System.Serializable]
    public class AddPoints : EndlessModeActions
    {
        #region Variables

        [SerializeField] private float scoreDelta;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void ProcessAction()
        {
            // Of the three game modes, only InfinityGameMode registers an InfinityModule.
            if (GameModulesHandler.GameModules.TryGetModule(out InfinityModule infinityModule))
            {
                infinityModule.ChangePoints(scoreDelta);
            }
        }

        #endregion
    }
}
