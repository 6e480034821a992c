/*
 * Supplies extra widgets, as strings, for the day-conclusion expenditures.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Runtime.DayConclusion {
    public interface IExpenditureExtras {
        public System.Collections.Generic.IList<string> ExtraWidgets { get; }
    }
}
