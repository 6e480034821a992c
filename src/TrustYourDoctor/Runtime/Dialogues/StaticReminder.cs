/*
 * Returns random reminder lines from a reminder database, either the regular set or the set for a
 * fully healed patient. TreatmentReminder holds the lookups and leaves the database to subclasses,
 * and StaticReminder exposes one assigned in the inspector.
 */
using System;
using MiteZa.Extensions;
using TrustYourDoctor.Core.Dialogues;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Dialogues
{
    [Serializable]
    public abstract class TreatmentReminder
    {
        public abstract TreatmentReminderDatabase Database { get; }

        public virtual IDialogueEntry GetCommonSignatureReminder()
        {
            // An unassigned reminder asset gives null instead of a line; the fully-healed lookup
            // below does the same.
            if (!Database.regularReminder)
            {
                return null;
            }
            return Database.regularReminder.entryContainer.dialoguePhrases.TryRandomElement();
        }
        public virtual IDialogueEntry GetFullHealedSignatureReminder()
        {
            if (!Database.fullHealedReminder)
            {
                return null;
            }
            return Database.fullHealedReminder.entryContainer.dialoguePhrases.TryRandomElement();
        }
    }

    [Serializable]
    public class StaticReminder : TreatmentReminder
    {
        [SerializeField] private TreatmentReminderDatabase database;

        public override TreatmentReminderDatabase Database
        {
            get => database;
        }
    }
}
