/*
 * Per-character fishman state; a new record starts at transform level 1.
 */
using System;

namespace TrustYourDoctor.Core.NewFishmanSystem
{
    [Serializable]
    public class FishmanData
    {
        public int transformLevel = 1;
    }
}
