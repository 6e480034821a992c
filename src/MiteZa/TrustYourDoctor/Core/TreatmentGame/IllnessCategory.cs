/*
 * Asset describing one illness category: numeric id, icon, colour, localized name, and the health
 * type that allergy rules compare against. ToString gives the translated name, and Choleric looks
 * up one specific category among the assets in Resources, running Resources.LoadAll again on each
 * read.
 */
using System.Linq;
using UnityEngine;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using UnityEngine.Serialization;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [CreateAssetMenu(fileName = "New IllnessCategory", menuName = "TrustYourDoctor/Treatment/Illness Category")]
    public class IllnessCategory : ScriptableObject, IGetId
    {
        [SerializeField] private int id;
        public int Id
        {
            get => id;
            set => id = value;
        }

        public Sprite icon;
        /// <summary>
        /// FormerlySerializedAs lets assets that stored this value under illnessColor still load
        /// it.
        /// </summary>
        [SerializeField, FormerlySerializedAs("illnessColor")] private IllnessHealthType illnessHealthType;
        public IllnessHealthType IllnessHealthType => illnessHealthType;

        public Color color;

        public LocalizedField itemName;

        /// <summary>
        /// The choleric humor's category asset, found among the loaded categories by its asset
        /// name; null when it is not loaded.
        /// </summary>
        public static IllnessCategory Choleric => Resources.LoadAll<IllnessCategory>(string.Empty).FirstOrDefault(c => c.name == nameof(Choleric));

        public override string ToString()
        {
            return itemName.GetTranslation();
        }
    }
}
