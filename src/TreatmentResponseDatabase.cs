/*
 * Asset that holds the dialogue collections used as treatment responses. The first group covers
 * positive, negative, neutral and consecutive negative changes. The second covers final results:
 * full slots, fully healed and dying.
 */
using TrustYourDoctor.Runtime.Dialogue;
using UnityEngine;

[CreateAssetMenu(menuName = "TrustYourDoctor/Data/Dialogue/TreatmentResponsesDatabase", fileName = "TreatmentResponsesDatabase")]
public class TreatmentResponseDatabase : ScriptableObject
{
    [Header("Treatment delta")]
    public DialogueEntryCollection positiveChangeContainer;

    public DialogueEntryCollection negativeChangeContainer;
    
    public DialogueEntryCollection neutralContainer;
    
    /// <summary>
    /// Container for situations where two moments in the treatment are considered negative
    /// </summary>
    [Tooltip("Choose from this container when two con")]
    public DialogueEntryCollection consecutiveNegativeChangeContainer;
    
    /// <summary>
    /// Collections for the outcome of a treatment rather than for a single change.
    /// </summary>
    [Header("Treatment results")]
    public DialogueEntryCollection slotsFullContainer;

    public DialogueEntryCollection fullyHealedContainer;

    public DialogueEntryCollection dyingContainer;
}
