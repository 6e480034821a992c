/*
 * Base for story actions that hand an income entry to the daily records module. Subclasses supply
 * the entry through IncomeData, and a null entry means nothing is recorded for that run.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.PatientAcceptance;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public abstract class AddMoneyEffector : ProgrammableEventAction
    {
        /// <summary>
        /// May be null. A null value tells ProcessAction to skip recording.
        /// </summary>
        public abstract IUiIncomeEntry IncomeData { get; }

        public override void ProcessAction()
        {
            // The property is read only once, because a subclass may compute a new value on each
            // get.
            var incomeData = IncomeData;

            if (incomeData != null)
            {
                GameModulesHandler.GameModules.GetModule<DailyRecordsGameModule>()
                    .AddIncomeEffector(incomeData);
            }
        }
    }
}
