/*
 * Fixed income line for the day-end summary, set up in the inspector; its icon, header and income
 * pass straight through, and it has no result text.
 */
using System;
using MiteZa.Core.Localization;
using Evdevel.UI.Animator;
using UnityEngine;

namespace TrustYourDoctor.Core.DayConclusion
{
    [Serializable]
    public class PresetIncomeEntry : IUiIncomeEntry
    {
        [SerializeField]
        private LocalizedField header;
        [SerializeField]
        private Sprite icon;
        [SerializeField]
        private int income;
        [SerializeField]
        private float reputationChange;
        public Sprite Icon => icon;
        public LocalizedField Header => header;
        public LocalizedField Result => null;
        public int? TotalIncome => income;
        /// <summary>
        /// A change of exactly zero maps to null, so the entry reports no reputation change at all.
        /// </summary>
        public float? ReputationChange => (reputationChange == 0) ? default(float?) : reputationChange;
    }
}
