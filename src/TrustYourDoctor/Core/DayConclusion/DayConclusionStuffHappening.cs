using System.Collections.Generic;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.GameConditions;
using UnityEngine;

namespace TrustYourDoctor.Core.DayConclusion
{
    [CreateAssetMenu(fileName = "New DayConclusionStuffHappenedData", menuName = "TrustYourDoctor/Data/DayConclusionStuffHappeningData")]
    public class DayConclusionStuffHappened : ScriptableObject
    {
        public List<Stuff> stuffs = new List<Stuff>();

        /// <summary>
        /// Every Id is reset to -1 first, so the check below always falls through and every stuff
        /// gets a new Id on each validation. Saved Ids then depend on the order of the list.
        /// </summary>
        private void OnValidate()
        {
            foreach (var stuff in stuffs)
            {
                stuff.Id = -1;
            }
            
            foreach (var stuff in stuffs)
            {
                if (stuff.Id > -1)
                {
                    if (stuffs.Count <= 2 || stuff.Id != stuffs[^2].Id)
                    {
                        continue;
                    }
                }
                stuff.Id = stuffs.GetUniqueId();
            }
        }
    }

    [System.Serializable]
    public class Stuff : IGetId
    {
        [SerializeField] private string title;
        [SerializeField, GUIDisable] private int id = -1;
        public int Id { get => id; set => id = value; }

        public bool repeatable = true;
        public int priority;
        public PolymorphList<ICondition> conditions;
        public LocalizedField localizedField;
    }
}
