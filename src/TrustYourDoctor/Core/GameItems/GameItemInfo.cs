/*
 * Describes one item as an asset: its lookup key, text, material, prefab to spawn, and the Id that
 * points use to filter items.
 */
using TrustYourDoctor.Core.InteractionSystem;
using UnityEngine;
using UnityEngine.Serialization;

namespace TrustYourDoctor.Core.GameItems
{
    [CreateAssetMenu(fileName = "New Game Item", menuName = "TrustYourDoctor/Data/Game Item")]
    public class GameItemInfo : ScriptableObject, IGetId
    {
        [FormerlySerializedAs("itemTitle")] public string itemKey;
        public string itemDescription;
        public GameItemMaterial material;
        public GameItem prefab;
        [field: SerializeField] public int Id { get; set; }
    }
}
