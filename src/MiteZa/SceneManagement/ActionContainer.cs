/*
 * Queues actions in numbered batches and runs them batch by batch. Actions in one batch start
 * together, and the next batch starts only after all of them finish. For example, AddAction(a),
 * AddAction(b), AddWaiter(), AddAction(c) puts a and b in batch 0 and c in batch 1, so c starts
 * once both a and b are done.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace MiteZa.SceneManagement
{
    public class ActionContainer
    {
        private readonly Dictionary<int, List<Action>> _actionsDic = new Dictionary<int, List<Action>>();
        private float _progress = 0;
        private int index = 0;

        public float Progress => 0;

        public void AddAction(Action action)
        {
            if(!_actionsDic.ContainsKey(index))
            {
                _actionsDic.Add(index, new List<Action>());
            }

            _actionsDic[index].Add(action);
        }

        public void AddWaiter()
        {
            // Starts a new batch; later AddAction calls land in it.
            index++;
            _actionsDic[index] = new List<Action>();
        }

        public async UniTask RunTask(System.Action onActionEnd = null)
        {
            List<UniTask> tasks = new List<UniTask>();

            // Batch 0 has no key if AddWaiter was called before any AddAction; batches
            // without a key are skipped.
            for (int i = 0; i <= index; i++)
            {
                tasks.Clear();

                if (!_actionsDic.TryGetValue(i, out List<Action> batch))
                {
                    continue;
                }

                foreach (Action action in batch)
                {
                    UniTask task = action.Start();
                    tasks.Add(task);
                }

                await UniTask.WhenAll(tasks);
            }

            // The callback runs once, after the last batch has completed.
            onActionEnd?.Invoke();
        }
    }
}
