/*
 * Asset that holds the two reminder dialogue collections: one for a fully healed outcome and one
 * for regular cases.
 */
using TrustYourDoctor.Runtime.Dialogue;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "TrustYourDoctor/Data/Dialogue/SignatureReminderDatabase", fileName = "TreatmentReminderDatabase")]
public class TreatmentReminderDatabase : ScriptableObject
{
    [Header("Reminder")]
    public DialogueEntryCollection fullHealedReminder;

    /// <summary>
    /// Lets Unity load values stored under the field name signatureReminder into this field.
    /// </summary>
    [FormerlySerializedAs("signatureReminder")]
    public DialogueEntryCollection regularReminder;
}
