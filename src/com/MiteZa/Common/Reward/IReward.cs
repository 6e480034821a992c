/*
 * A reward is claimed through a single Claim call.
 */
using UnityEngine;

namespace com.MiteZa.Common.Reward {
    public interface IReward {
        public void Claim();
    }
}
