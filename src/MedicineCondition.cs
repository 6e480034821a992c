/*
 * Conditions that check the patient currently inside, either the medicines used in their treatment
 * slots or their treatment score. Other conditions check a chosen character's saved treatment
 * records. TryGetPatient finds the patient through the visitor module. MedicineUsedCondition and
 * MedicineRecordedCondition choose which slots or records to test and apply inversion. Each
 * subclass decides only whether a single slot or record matches its medicine kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.Extensions;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Character;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.Variables;
using UnityEngine;
using ICondition = TrustYourDoctor.GameConditions.ICondition;

public abstract class TreatmentConditions : ICondition
{
    public abstract bool Evaluate();

    /// <summary>
    /// Fails, logging an error, when there is no inside process or its visitor is not a
    /// PatientModel; pm is null on failure.
    /// </summary>
    protected bool TryGetPatient(out VisitorProcess vp, out PatientModel pm)
    {
        VisitorModule visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
        if (!visitorModule.TryGetInsideProcess(out vp) || vp.Visitor is not PatientModel visitor)
        {
            Debug.LogError("Inside Process is not patient what");
            pm = null;
            return false;
        }

        pm = visitor;
        return true;
    }
}

#region Medicine
[Serializable]
public abstract class MedicineUsedCondition : TreatmentConditions
{
    /// <summary>
    /// Flips the result, including the fallback when there is no patient or no used slot, which
    /// returns invert itself.
    /// </summary>
    [SerializeField]
    private bool invert;

    protected abstract bool EvaluateSlot(TreatmentSlot slot);

    /// <summary>
    /// Any tests every used slot; First tests slot 0 and Last tests slot used-1; any other value
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    [SerializeField]
    private TreatmentSlotType slotType = TreatmentSlotType.Any;

    public override bool Evaluate()
    {
        if (!TryGetPatient(out VisitorProcess _, out PatientModel pm))
            return invert;
        
        int used = pm.TreatmentModel.treatmentStoryModel.UsedSlots;
        // With no used slots nothing can match, so the result is false, or true when inverted.
        if (used <= 0) 
            return invert;

        if (slotType == TreatmentSlotType.Any)
        {
            
            // Stops at the first matching slot; with used 3, slot 1 matching and invert false, it
            // returns true without reading slot 2.
            for (int idx = 0; idx < used; ++idx)
            {
                bool evaluation = EvaluateSlot(pm.TreatmentModel.treatmentStoryModel.GetSlot(idx));
                if (evaluation)
                    return !invert;
            }

            return invert;
        }
        
        int slotIndex = slotType switch
        {
            TreatmentSlotType.First => 0,
            TreatmentSlotType.Last => used - 1,
            _ => throw new ArgumentOutOfRangeException()
        };

        TreatmentSlot slot = pm.TreatmentModel.treatmentStoryModel.GetSlot(slotIndex);
        // Comparing with !invert acts as an exclusive or: a match gives true normally and false
        // when inverted.
        return EvaluateSlot(slot) == !invert;
    }
}

#region General
[Serializable]
public class AnyMedicine : MedicineUsedCondition
{
    /// <summary>
    /// Every slot matches, so the condition only asks whether at least one slot was used.
    /// </summary>
    protected override bool EvaluateSlot(TreatmentSlot slot) => true;
}

#endregion


#region Main Medicine
[Serializable]
public class MainMedicineUsed : MedicineUsedCondition
{
    [SerializeField]
    private IllnessCategory category;
    [SerializeField]
    private int minDoseInclusive;
    [SerializeField]
    private int maxDoseInclusive;

    protected override bool EvaluateSlot(TreatmentSlot slot)
    {
        if (slot.medicine is not MainMedicine mainMedicine)
            return false;

        // An unset category matches any main medicine; the dose range is inclusive, so min 2 and
        // max 4 accept 2, 3 and 4.
        if (!category || mainMedicine.illnessCategory == category)
        {
            if (mainMedicine.value >= minDoseInclusive && mainMedicine.value <= maxDoseInclusive)
                return true;
        }

        return false;
    }
}

#endregion

#region Color Medicine
[Serializable]
public class ColorMedicineUsed : MedicineUsedCondition
{
    [SerializeField]
    private IllnessHealthType healthType;

    protected override bool EvaluateSlot(TreatmentSlot slot)
    {
        // Matches only a color medicine whose health type equals the configured one exactly.
        if (slot.medicine is not ColorMedicine colorMedicine)
            return false;

        return colorMedicine.healthType == healthType;
    }
}

#endregion

#region Parity
[Serializable]
public class ParityMedicineUsed : MedicineUsedCondition
{
    [SerializeField]
    private IllnessDose dose;

    protected override bool EvaluateSlot(TreatmentSlot slot)
    {
        if (slot.medicine is not ParityMedicine parityMedicine)
            return false;
        
        return parityMedicine.dose == dose;
    }
}
#endregion

#region Cult
[Serializable]
public class CultMedicineUsed : MedicineUsedCondition
{
    [SerializeField]
    private int minDoseInclusive;
    [SerializeField]
    private int maxDoseInclusive;

    protected override bool EvaluateSlot(TreatmentSlot slot)
    {
        // Same inclusive range test as the main medicine, without a category.
        if (slot.medicine is not CultMedicine cultMedicine)
            return false;
        
        return cultMedicine.value >= minDoseInclusive && cultMedicine.value <= maxDoseInclusive;
    }
}
#endregion

#region Panacea
[Serializable]
public class PanaceaMedicineUsed : MedicineUsedCondition
{
    [SerializeField]
    private int minDoseInclusive;
    [SerializeField]
    private int maxDoseInclusive;

    protected override bool EvaluateSlot(TreatmentSlot slot)
    {
        if (slot.medicine is not PanaceaMedicine panaceaMedicine)
            return false;
        
        return panaceaMedicine.value >= minDoseInclusive && panaceaMedicine.value <= maxDoseInclusive;
    }
}
#endregion

public class Treated : TreatmentConditions
{
    public override bool Evaluate()
    {
        // Without a patient both Treated and NotTreated return false, so together they do not
        // cover every case.
        if (!TryGetPatient(out _, out PatientModel pm))
            return false;
        float currentScore = pm.TreatmentModel.TreatmentScore;
        return currentScore > 0;
    }
}

public class NotTreated : TreatmentConditions
{
    public override bool Evaluate()
    {
        if (!TryGetPatient(out _, out PatientModel pm))
            return false;
        float currentScore = pm.TreatmentModel.TreatmentScore;
        // A score of exactly zero counts as not treated.
        return currentScore <= 0;
    }
}

[Serializable]
public class TreatmentScoreIs : TreatmentConditions
{
    [SerializeField]
    private float minInclusive;
    [SerializeField]
    private float maxInclusive;
    [SerializeField]
    private bool invert;
    
    public override bool Evaluate()
    {
        if (!TryGetPatient(out _, out PatientModel pm))
            return false;

        float currentScore = pm.TreatmentModel.TreatmentScore;

        // Not-equal to invert flips the inclusive range test; unlike the medicine conditions, a
        // missing patient gives false even when inverted.
        return (currentScore >= minInclusive && currentScore <= maxInclusive) != invert;

    }
}

#endregion

#region Past Medicine 

[Serializable]
public abstract class MedicineRecordedCondition : ICondition
{
    [SerializeField]
    private CharacterInfoObject character;

    [SerializeField]
    private bool invert;
    
    [SerializeField]
    private int minDayInclusive = -1;
    
    [SerializeField]
    private int maxDayInclusive = -1;

    protected abstract bool Evaluate(TreatmentRecord record);

    public bool Evaluate()
    {
        CharactersSaveModule charData = MiteZa.SaveSystem.SaveUtils.SaveData.GetModule<CharactersSaveModule>();
        IEnumerable<TreatmentRecord> records;

        if (minDayInclusive <= 0 && maxDayInclusive <= 0) 
        {
            records = charData.GetTreatmentRecords(character.Id);
        }
        else 
        {
            records = charData.GetTreatmentRecords(character.Id, minDayInclusive, maxDayInclusive);
        }
        // Null records give invert, as with no match.
        if (records == null)
            return this.invert;

        // True when any record matches, flipped by invert; an empty sequence has no match and
        // yields invert.
        return records.Any(r => Evaluate(r)) == !invert;
    }
}

[Serializable]
public class MainMedicineRecorded : MedicineRecordedCondition
{
    [SerializeField]
    private IllnessCategory category;
    [SerializeField]
    private int minDoseInclusive;
    [SerializeField]
    private int maxDoseInclusive;

    protected override bool Evaluate(TreatmentRecord record)
    {
        // A record with no medicines never matches.
        if (record.Medicines.IsNullOrEmpty())
            return false;

        // Unlike MainMedicineUsed, the category must be equal here, so an unset category matches
        // no record's medicine.
        return record.Medicines.Any(m => m is MainMedicine mm && mm.illnessCategory == this.category && mm.value >= minDoseInclusive && mm.value <= maxDoseInclusive);
    }
}

#endregion
