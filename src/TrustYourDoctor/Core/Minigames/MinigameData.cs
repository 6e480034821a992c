/*
 * Asset that pairs a minigame's lookup name with its scene. MinigameModule loads each of these
 * from Resources/Minigames and matches the name ignoring case.
 */
using Tymski;
using UnityEngine;

namespace TrustYourDoctor.Core.Minigames
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/Minigame/MinigameData")]
    public class MinigameData : ScriptableObject
    {
        [field: SerializeField]
        public string MinigameName { get; private set; }

        [field: SerializeField]
        public SceneReference MinigameScene { get; private set; }
    }
}
