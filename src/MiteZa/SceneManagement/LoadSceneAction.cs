/*
 * Loads a scene by build index, either with SceneManager.LoadSceneAsync while reporting its
 * progress each frame, or with the blocking LoadScene. Both paths end at progress 1 and invoke the
 * optional callback.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MiteZa.SceneManagement
{
    public class LoadSceneAction : Action
    {
        private readonly System.Action onLoadEnded;

        private float _progress = 0;
        private readonly int sceneId;
        private readonly bool asynchronous;

        public override float Progress => _progress;

        public LoadSceneAction(int sceneBuildId, System.Action onLoadEnded = null, bool asynchronous = true)
        {
            sceneId = sceneBuildId;
            this.onLoadEnded = onLoadEnded;
            this.asynchronous = asynchronous;
        }

        async public override UniTask Start()
        {
            if (asynchronous)
            {
                AsyncOperation loadingOperation = SceneManager.LoadSceneAsync(sceneId);

                // In the async path, progress 1 and the callback come from the completed event,
                // not from the loop below.
                loadingOperation.completed += (_) =>
                {
                    _progress = 1;
                    onLoadEnded?.Invoke();
                };

                // Copies the operation's progress every frame, so Progress can be polled while the
                // task is awaited.
                while (!loadingOperation.isDone)
                {
                    _progress = loadingOperation.progress;
                    await UniTask.Yield();
                }
                return;
            }

            SceneManager.LoadScene(sceneId);
            _progress = 1;
            onLoadEnded?.Invoke();
        }
    }
}
