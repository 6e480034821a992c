/*
 * Event action that adds a fixed amount to the countdown through CountdownModule, and does nothing
 * when no such module is registered.
 */
using TrustYourDoctor.Core.Countdown;
using MiteZa.GameModules;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;

namespace TrustYourDoctor.Runtime.EndlessMode
{
    [System.Serializable]
    public class AddTimeToCountdown : EndlessModeActions
    {
        #region Variables

        [SerializeField] private float timeIncrease;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void ProcessAction()
        {
            // Of the three game modes, only TimeRushGameMode registers a CountdownModule.
            if (GameModulesHandler.GameModules.TryGetModule(out CountdownModule countdownModule))
            {
                countdownModule.AddTime(timeIncrease);
            }
        }

        #endregion
    }
}
