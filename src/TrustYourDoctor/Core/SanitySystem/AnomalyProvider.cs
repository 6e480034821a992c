/*
 * Describes one anomaly as an abstract asset. It creates its runtime controller, is usable only
 * while every configured condition evaluates true, and supplies dialogue for when the anomaly is
 * missed. MissNotes reads the sanity save data. The first read for this asset's name records the
 * name as discovered and returns the introduction entries. Each later read returns one random
 * note.
 */
using System.Linq;
using MiteZa.Extensions;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.GameConditions;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    public abstract class AnomalyProvider : ScriptableObject
    {
        [SerializeField] private PolymorphList<ICondition> conditions;
	
        [SerializeField, Tooltip("Parallel anomalies activate and deactivate independently of other anomalies")] 
        private bool isParallel;

        [SerializeField] private DialogueEntry[] missIntroduction;
        [SerializeField] private DialogueEntry[] missNotes;

        public abstract AnomalyController GetAnomalyController();
        /// <summary>
        /// All returns true for an empty condition list, so a provider with no conditions is always
        /// usable.
        /// </summary>
        public bool CanUseAnomaly() => conditions.All((c) => c.Evaluate());
        /// <summary>
        /// Virtual, so a subclass can fix parallelism regardless of the serialized flag.
        /// </summary>
        public virtual bool IsParallel => isParallel;
        public DialogueEntry[] MissNotes
        {
            get
            {
                var saveData = SaveUtils.SaveData.GetModule<SanitySaveModule>().SaveData;
                
                // Discovery is keyed by the asset name, so two assets with the same name share one
                // discovered state.
                if (saveData.discoveredAnomalies.Contains(name))
                {
                    return new DialogueEntry[] { missNotes.RandomElement() };
                }
                else
                {
                    // Reading the property mutates save data, so the first and second reads return
                    // different dialogue.
                    saveData.discoveredAnomalies.Add(name);
                    
                    return missIntroduction;
                }
            }
        }
    }
}
