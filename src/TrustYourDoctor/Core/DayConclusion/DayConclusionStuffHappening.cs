/*
 * Holds the list of end-of-day event entries and keeps their Ids distinct in the editor by
 * clearing repeated Ids and assigning new ones. Each entry carries a priority, a repeat flag,
 * conditions and localized text, which the day conclusion module reads when it picks one.
 */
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
        /// An Id that repeats an earlier entry's Id is reset to -1 first, so only new or copied
        /// stuffs get a new Id on validation. Existing Ids stay with their entries.
        /// </summary>
        private void OnValidate()
        {
            for (int i = 0; i < stuffs.Count; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    if (stuffs[j].Id > -1 && stuffs[j].Id == stuffs[i].Id)
                    {
                        stuffs[i].Id = -1;
                        break;
                    }
                }
            }
            
            foreach (var stuff in stuffs)
            {
                if (stuff.Id > -1)
                {
                    // An entry keeps its Id when the list has at most two entries, when it is the
                    // second-to-last entry, or when its Id differs from that entry's. Otherwise,
                    // or when its Id is -1, it gets a value from GetUniqueId.
                    if (stuffs.Count <= 2 || stuff == stuffs[^2] || stuff.Id != stuffs[^2].Id)
                    {
                        continue;
                    }
                }
                stuff.Id = stuffs.GetUniqueId();
            }
        }
    }

    /// <summary>
    /// An id of -1 marks an entry that OnValidate has yet to number.
    /// </summary>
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
