/*
 * Base for one awaitable step run by ActionContainer, with a progress value.
 */
using Cysharp.Threading.Tasks;

namespace MiteZa.SceneManagement
{
    public abstract class Action
    {
        public abstract float Progress { get; }

        public abstract UniTask Start();
    }
}
