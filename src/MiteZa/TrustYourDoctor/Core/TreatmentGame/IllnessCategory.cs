using UnityEngine;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.TrustYourDoctor.Runtime.GameSettings;
using UnityEngine.Serialization;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    /// <summary>
    /// Category asset; Id feeds the main medicine's circular scoring, so ids must be unique and
    /// consecutive.
    /// </summary>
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
        /// Serialized name kept from an older field so existing assets load.
        /// </summary>
        [SerializeField, FormerlySerializedAs("illnessColor")] private IllnessHealthType illnessHealthType;
        public IllnessHealthType IllnessHealthType => illnessHealthType;

        public Color color;

        public LocalizedField itemName;
        public override string ToString()
        {
            return itemName.GetTranslation();
        }
    }
}
