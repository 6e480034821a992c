/*
 * Asset that names a scene together with the other scenes it requires.
 */
using Tymski;
using UnityEngine;


namespace MiteZa.SceneManagement
{
    public abstract class SceneData : ScriptableObject
    {
        public SceneReference sceneAsset;
        public SceneReference[] requiredSceneAssets;
    }
}
