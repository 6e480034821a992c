/*
 * Chooses a random dialogue entry for a patient's reaction to a treatment, based on the sign of
 * the score change, the current score and the previous change. TreatmentResponse holds all of the
 * selection logic and asks subclasses only for the database. ShowDefaultResponse supplies a
 * database assigned in the inspector. Narrow containers are tried first, and a broader container
 * is the fallback whenever a narrow one yields null.
 */
using System;
using MiteZa.Extensions;
using TrustYourDoctor.Runtime.Dialogue;
using TrustYourDoctor.Core.Dialogues;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Dialogues
{
    public abstract class TreatmentResponse
    {
        public abstract TreatmentResponseDatabase Database { get; }
        
        public virtual void Init()
        {

        }
        
        public virtual IDialogueEntry GetResponseEntry(float argScoreDelta, float argScore, float? argPreviousDelta)
        {
            // Yields null for an unassigned container or a null entryContainer, which lets the
            // branches below fall through to a broader container.
            IDialogueEntry GetPhrase(DialogueEntryCollection container)
            {
                if (!container || container.entryContainer == null)
                {
                    return null;
                }
                return container.entryContainer.dialoguePhrases.TryRandomElement();
            }
            if (!Database)
            {
                return null;
            }
            IDialogueEntry phrase;
            if (argScoreDelta > 0)
            {
                // At a score of 3 or more the fully-healed line wins; if that container yields
                // null, the positive-change container is used instead.
                if (argScore >= 3f)
                {
                    if ((phrase = GetPhrase(Database.fullyHealedContainer)) != null)
                    {
                        return phrase;
                    }
                }
                phrase = GetPhrase(Database.positiveChangeContainer);
            }
            else if (argScoreDelta < 0)
            {
                if (argScore <= -3f)
                {
                    if ((phrase = GetPhrase(Database.dyingContainer)) != null)
                    {
                        return phrase; 
                    }
                }
                // Example: delta -0.5, score -2 and previous delta -1 skip the dying check because
                // -2 is above -3, then read the consecutive-negative container.
                if (argPreviousDelta.HasValue && argPreviousDelta.Value < 0)
                {
                    if ((phrase = GetPhrase(Database.consecutiveNegativeChangeContainer)) != null)
                    {
                        return phrase; 
                    }  
                } 
                phrase = GetPhrase(Database.negativeChangeContainer);
            }
            else
            {
                // Only a delta of exactly zero lands here.
                phrase = GetPhrase(Database.neutralContainer);
            }
            return phrase;
        }


        public virtual IDialogueEntry GetFullSlotsResponse()
        {
            // Returns null when no slots-full container is assigned.
            if (!Database.slotsFullContainer)
            {
                return null;
            }
            return Database.slotsFullContainer.entryContainer.dialoguePhrases.TryRandomElement();
        }
    }

    [Serializable]
    public class ShowDefaultResponse : TreatmentResponse
    {
        #region Variables

        [SerializeField] private TreatmentResponseDatabase responseDatabase;

        #endregion

        #region Methods

        public override TreatmentResponseDatabase Database
        {
            get { return responseDatabase; }
        }

        #endregion
    }
}
