/*
 * Base for coroutine sequences that run for a creature.
 */
using System.Collections;
using TrustYourDoctor.CreaturesSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    public abstract class SpawnSequence
    {
        public abstract IEnumerator E_Seq(Creature argCreature);
    }
}
