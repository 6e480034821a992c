// Stand-in for Tymski's SceneReference (namespace Tymski): a serializable reference to a scene by its path.
using System;
using UnityEngine;

namespace Tymski
{
    [Serializable]
    public class SceneReference
    {
        [SerializeField] private string scenePath = string.Empty;

        public string ScenePath
        {
            get => scenePath;
            set => scenePath = value;
        }

        public override string ToString() => scenePath;
    }
}
