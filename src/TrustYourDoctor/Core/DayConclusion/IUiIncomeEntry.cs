/*
 * Row data for a day conclusion income entry: icon, localized header and result, plus nullable
 * income and reputation change that may be absent.
 */
using MiteZa.Core.Localization;
using UnityEngine;

namespace TrustYourDoctor.Core.DayConclusion
{
    public interface IUiIncomeEntry
    {
        public Sprite Icon { get; }
        public LocalizedField Header { get; }
        public LocalizedField Result { get; }
        public int? TotalIncome { get; }
        public float? ReputationChange { get; }
    }
}
