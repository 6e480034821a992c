/*
 * Wraps a plain callback as an action: Start runs it synchronously and then reports progress 1; a
 * null callback just completes.
 */
using System;
using Cysharp.Threading.Tasks;

namespace MiteZa.SceneManagement
{
    public class DelegateAction : Action
    {
        float progress = 0;
        System.Action del;
        public override float Progress => progress;

        public DelegateAction(System.Action action)
        {
            del = action;
        }

        async public override UniTask Start()
        {
            del?.Invoke();
            progress = 1;
        }
    }
}
