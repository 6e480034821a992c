/*
 * Serializable base for conditions that compare reputation against an inspector-set integer
 * target.
 */
using System;
using TrustYourDoctor.GameConditions;
using UnityEngine;

namespace TrustYourDoctor.Core.Reputation
{
    [Serializable]
    public abstract class ReputationCondition : ICondition
    {
        [SerializeField] protected int target = 0;
        public abstract bool Evaluate();
    }
}
