/*
 * Income effector that returns an income entry filled in the inspector. A null entry records
 * nothing.
 */
using System;
using TrustYourDoctor.Core.DayConclusion;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class PresetMoneyEffector : AddMoneyEffector
    {
        [SerializeField] private PresetIncomeEntry incomeEntry;

        public override IUiIncomeEntry IncomeData => incomeEntry;
    }
}
