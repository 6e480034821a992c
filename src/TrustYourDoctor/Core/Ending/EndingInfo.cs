/*
 * Asset for one game ending: its key, how it is called, its priority, cutscene, achievement key
 * and outcome type, plus a list of conditions that must all hold. EndingModule loads these assets
 * and filters them by call type and Evaluate.
 */
using System.Linq;
using TrustYourDoctor.Core.Cutscene;
using TrustYourDoctor.GameConditions;
using UnityEngine;
using MibeFen.com.MiteZa.Common.Miscellaneous;

namespace TrustYourDoctor.Core.Ending
{
    [CreateAssetMenu(fileName = "New Ending", menuName = "TrustYourDoctor/Story/Game Ending")]
    public class EndingInfo : ScriptableObject, IPriority
    {
        [SerializeField]
        private string key;
        [SerializeField]
        private PolymorphList<ICondition> conditions = new();
        [SerializeField]
        private EndingCallType endingCallType;
        /// <summary>
        /// Exposed through IPriority; EndingModule's own queries do not sort by it.
        /// </summary>
        [SerializeField]
        private int priority;
        [SerializeField]
        private CutsceneInfo cutsceneInfo;
        [SerializeField]
        private string triggeredAchievementKey;
        [SerializeField]
        private EndingTypeEnum endingType;

        public enum EndingCallType
        {
            Manual,
            Night
        }

        public enum EndingTypeEnum
        {
            Bad,
            Neutral,
            Good
        }

        public string Key => key;
        public int Priority => priority;
        public string TriggeredAchievementKey => triggeredAchievementKey;
        public EndingCallType CallType => endingCallType;
        public CutsceneInfo CutsceneInfo => cutsceneInfo;
        public EndingTypeEnum EndingType => endingType;

        /// <summary>
        /// Logical AND over the conditions that stops at the first false; an ending with no
        /// conditions always evaluates true.
        /// </summary>
        public bool Evaluate()
        {
            return conditions.All(x => x.Evaluate());
        }
    }
}
