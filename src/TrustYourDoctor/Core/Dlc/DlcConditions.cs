/*
 * Abstract ICondition base whose Evaluate is supplied by subclasses such as HasDlc.
 */
using System;
using TrustYourDoctor.GameConditions;

namespace TrustYourDoctor.Core.Dlc
{
    [Serializable]
    public abstract class DlcConditions : ICondition
    {
        public abstract bool Evaluate();
    }
}
