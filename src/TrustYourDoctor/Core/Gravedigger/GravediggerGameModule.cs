/*
 * List-giver module for gravedigger kill lists. At Start it loads the saved lists. It turns target
 * characters into incomplete kill entries filed under a paper key, and it marks an entry complete
 * when the matching target from the current list is sacrificed. Completing an entry checks
 * achievements: finishing the list from GetData unlocks one, and finishing it while every earlier
 * list is also complete unlocks another. The nested UI entry supplies a fixed header, an icon and
 * the earnings for income summaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements;
using MiteZa.SaveSystem;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.ListGiver;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Gravedigger
{
    public class GravediggerGameModule : ListGiverModule
    {
        private const int AllListsCount = 2;
        
        public ListData GetGravediggerList(string key = null) => GetData(key);
        
        #region Unity callbacks
        
        public override void Start()
        {
            listData = SaveUtils.SaveData.GetModule<BaseCharactersSaveModule>().DeserializeGravediggerList();
            
            // Listeners are notified of the loaded data before base.Start runs.
            InvokeListUpdated(true);
            base.Start();
        }

        #endregion

        public void SetKillList(List<CharacterInfoObject> targets, string paperKey)
        {
            // Every target starts incomplete, and the Select is deferred until AddList enumerates
            // it.
            IEnumerable<GravediggerKillData> killData = targets.Select(t => new GravediggerKillData { isComplete = false, target = t });

            AddList(killData, paperKey);
        }

        public int GetKilledPeople(string paperKey)
        {
            ListData gravediggerList = GetGravediggerList(paperKey);
            if (gravediggerList == null)
            {
                return 0;
            }

            // Only complete GravediggerKillData entries count; e.g. three entries with two
            // complete gives 2, and an unknown key gives 0.
            return gravediggerList.paperData.Count(d => d is GravediggerKillData && d.isComplete);
        }

        public bool TrySacrifice(CharacterInfoObject character)
        {
            // With no lists at all there is nothing to sacrifice toward.
            if (listData.Count == 0)
            {
                return false;
            }

            // Only the first incomplete entry for this character in the current list is matched,
            // so a character listed twice needs two sacrifices.
            ListElementData candidateData = CurrentList.paperData.FirstOrDefault(d => d is GravediggerKillData killData && killData.target == character && !killData.isComplete);
            if (candidateData == null)
            {
                return false;
            }

            Complete(candidateData);
            return true;
        }
        
        public override void Complete(ListElementData data)
        {
            base.Complete(data);

            if (GetData().paperData.All(d => d.isComplete))
            {
                AchievementsModule achievementsModule = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
                achievementsModule.UnlockAchievement("complete_one_gravedigger_list");

                int previousListsAllComplete = 0;
                
                // Walks every list except the last, and any incomplete one returns before the
                // second achievement. Example: with three lists and the first two complete, the
                // count reaches 2 and the achievement unlocks; with one list the loop never runs,
                // the count stays 0 and nothing more unlocks.
                for (int i = 0; i < listData.Count - 1; i++)
                {
                    bool isListComplete = listData[i].paperData.All(d => d.isComplete);
                    if (!isListComplete)
                    {
                        return;
                    }
                    
                    previousListsAllComplete++;
                }

                if (previousListsAllComplete >= 1)
                {
                    achievementsModule.UnlockAchievement("complete_all_gravedigger_list");
                }
            }
        }
        
        [Serializable]
        public class GravediggerUiEntry : IUiIncomeEntry
        {
            private readonly int earnings;
            private readonly Sprite sprite;

            public GravediggerUiEntry(int earnings, Sprite sprite)
            {
                this.sprite = sprite;
                this.earnings = earnings;
            }

            public Sprite Icon => sprite;
            
            public LocalizedField Header => new LocalizedField
            {
                key = "Gravedigger/QuestUiHeader"
            };

            public LocalizedField Result => null;
            /// <summary>
            /// Zero or negative earnings are reported as null.
            /// </summary>
            public int? TotalIncome => earnings > 0 ? earnings : null;
            public float? ReputationChange => null;
        }
    }
}
