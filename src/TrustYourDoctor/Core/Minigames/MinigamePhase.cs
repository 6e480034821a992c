/*
 * Base for a minigame step that runs as a coroutine through E_Tick and exposes a typed Result for
 * subclasses to set.
 */
using System.Collections;

namespace TrustYourDoctor.Core.Minigames
{
    public abstract class MinigamePhase<TResult>
    {
        public TResult Result { get; protected set; }
        public abstract IEnumerator E_Tick();
    }
}
