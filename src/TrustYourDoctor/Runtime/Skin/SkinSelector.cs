/*
 * At start, picks the skin for a sibling ISkinChange component: the highest-priority entry whose
 * conditions all pass, or defaultSkin if none pass.
 */
using System.Linq;
using TrustYourDoctor.GameConditions;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Skin
{
    public class SkinSelector : MonoBehaviour
    {
        private ISkinChange _skinChange;

        [SerializeField] private SkinInfo defaultSkin;
        [SerializeField] private SkinInfo[] skinInfos;

        private void Awake()
        {
            _skinChange = GetComponent<ISkinChange>();
        }

        private void Start()
        {
            var skin = defaultSkin;
            var currentPriority = int.MinValue;
            foreach (var skinInf in skinInfos)
            {
                // All returns true for an empty condition list, so such an entry always qualifies.
                // The strict greater-than keeps the earlier entry when priorities are equal.
                var hasCondition = skinInf.skinConditions.All(x => x.Evaluate());
                if (hasCondition && skinInf.priority > currentPriority)
                {
                    currentPriority = skinInf.priority;
                    skin = skinInf;
                }
            }
            _skinChange.SetSkin(skin.key);
        }
    }

    [System.Serializable]
    public class SkinInfo
    {
        public string key;
        public int priority;
        public PolymorphList<ICondition> skinConditions;
    }
}
