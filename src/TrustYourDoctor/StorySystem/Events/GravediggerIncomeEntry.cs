/*
 * Income effector that pays a fixed amount for each person the gravedigger module reports as
 * killed under the serialized paper key.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.Gravedigger;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class GravediggerIncomeEntry : AddMoneyEffector
    {
        [SerializeField] private int moneyPerPatient = 12;
        [SerializeField] private Sprite icon;
        [SerializeField] private string paperKey;

        /// <summary>
        /// Computed on every get. A count of zero returns null, so the base class records no
        /// income.
        /// </summary>
        public override IUiIncomeEntry IncomeData
        {
            get
            {
                var count = GameModulesHandler.GameModules.GetModule<GravediggerGameModule>()
                    .GetKilledPeople(paperKey);

                if (count == 0)
                {
                    return null;
                }

                // Example: 3 killed at the default 12 each gives an entry of 36, shown with the
                // icon.
                return new GravediggerGameModule.GravediggerUiEntry(moneyPerPatient * count, icon);
            }
        }
    }
}
