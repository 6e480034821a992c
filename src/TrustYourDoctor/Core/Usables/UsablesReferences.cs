/*
 * Declares the contract for things the player can use, plus two day-state strategies that decide
 * when they are usable.
 */
using System.Collections;
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.InputSystem;
using MiteZa.Core.UI;
using Cysharp.Threading.Tasks;

namespace TrustYourDoctor.Core.Usables
{
    public interface IUsable
    {
        string UniqueName { get; }
        IEnumerator E_UsageLoop();
        void OnForceStopped();
        IUsableStrategy UsabilityStrategy { get; }
        bool CanBeForceStopped { get; }

        /// <summary>
        /// Default interface method: hands this instance to UsablesModule.StartUsing.
        /// </summary>
        public void Use()
        {
            GameModulesHandler.GameModules.GetModule<UsablesModule>().StartUsing(this);
        }
    }
    
    public class WorkTimeStrategy : IUsableStrategy<DayState>
    {
        /// <summary>
        /// Usable in any day state implementing IWorkingState, so several states can count as work
        /// time.
        /// </summary>
        public bool IsUsable(DayState argState) => argState is IWorkingState;
    }
    
    public class MorningStrategy : IUsableStrategy<DayState>
    {
        /// <summary>
        /// Usable only when the day state is a MorningState or derives from it.
        /// </summary>
        public bool IsUsable(DayState arg) => arg is MorningState;
    }
}
