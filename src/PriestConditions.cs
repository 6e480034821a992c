/*
 * Conditions that read a priest note list, looked up by paperKey in the priest game module, and
 * check or count its entries. They cover per-character completion, completed medicine and
 * treatment entries, dead patients, and fishman outcomes taken from save data. Each count is
 * tested against an inclusive min and max. A missing or empty list makes every condition false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using Testing.GlobalTests.Priest;

using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Core.ListGiver;
using TrustYourDoctor.Core.PriestGameplay;
using TrustYourDoctor.Character;
using UnityEngine;
using TrustYourDoctor.Core.NewFishmanSystem;
using MiteZa.SaveSystem;

#region Abstract
[Serializable]
public abstract class PriestGameConditions : ICondition
{
    [SerializeField]
    private string paperKey;

    public abstract bool Evaluate();

    /// <summary>
    /// A missing note logs an error and a null or empty list returns false without logging; either
    /// way callers return false, even with a range that allows zero.
    /// </summary>
    protected bool GetPriestList(out List<ListElementData> list)
    {
        ListData listData = GameModulesHandler.GameModules.GetModule<PriestGameModule>().GetPriestNotes(paperKey);

        if (listData == null)
        {
            Debug.LogError($"Priest note {paperKey} not found!");
            list = null;
            return false;
        }

        list = listData.paperData;
        if (list.IsNullOrEmpty())
            return false;
        return true;
    }
}
#endregion

[Serializable]
public class CharactersTreatmentCheck : PriestGameConditions
{
    [SerializeField]
    private Character[] characters;

    public override bool Evaluate()
    {
        if (!GetPriestList(out List<ListElementData> list))
            return false;

        // Characters with no treatment entry in the list are skipped, so an empty characters
        // array, or one with no listed characters, gives true.
        foreach (Character character in characters)
        {
            // Find returns the first matching entry, so later entries for the same character are
            // ignored.
            if (list.Find(pd => pd is PriestTreatmentData t && t.character == character.character) is PriestTreatmentData data)
            {
                if (data.isComplete != character.isHealed)
                    return false;
            }
        }

        return true;
    }

    [Serializable]
    private class Character
    {
        public CharacterInfoObject character;
        public bool isHealed;
    }
}

[Serializable]
public class ExactMedicinesGiven : PriestGameConditions
{
    [SerializeField]
    private int minInclusive;
    [SerializeField]
    private int maxInclusive;

    public override bool Evaluate()
    {
        Debug.Log("Exact medicine check Robin");
        if (!GetPriestList(out List<ListElementData> list))
            return false;
        
        FishmanGameplayModule fishmanGameplayModule = GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>();
        
        // Example with min 2 and max 3: four completed medicine entries give a count of 4 and the
        // result false.
        int count = list.OfType<PriestMedicineData>().Where(f => f.isComplete).Count();
        return count >= minInclusive && count <= maxInclusive;
    }
}

[Serializable]
public class TreatedPatients : PriestGameConditions
{
    [SerializeField]
    private int minInclusive;
    [SerializeField]
    private int maxInclusive;

    public override bool Evaluate()
    {
        if (!GetPriestList(out List<ListElementData> list))
            return false;

        // Counts only treatment entries marked complete.
        int count = list.Count(pd => pd is PriestTreatmentData t && t.isComplete);
        return count >= minInclusive && count <= maxInclusive;
    }
}


[Serializable]
public class KilledPatients : PriestGameConditions
{
    [SerializeField]
    private int minInclusive;
    [SerializeField]
    private int maxInclusive;

    public override bool Evaluate()
    {
        if (!GetPriestList(out List<ListElementData> list))
            return false;
        
        TreatmentModule treatmentModule = GameModulesHandler.GameModules.GetModule<TreatmentModule>();
        // Counts treatment entries whose character the treatment module reports dead, whether or
        // not the entry is complete.
        int count = list.Count(pd => pd is PriestTreatmentData t && treatmentModule.IsDead(t.character.Id));
        
        return count >= minInclusive && count <= maxInclusive;
    }
}




#region PriestFishmam

/// <summary>
/// Declares no members and only groups the fishman conditions under the shared list lookup.
/// </summary>
public abstract class PriestFishmanConditions : PriestGameConditions
{
}

[Serializable]
public class FishmanHealedCondition : PriestFishmanConditions
{
    [SerializeField]
    private int minInclusive;
    [SerializeField]
    private int maxInclusive;

    public override bool Evaluate()
    {
        if (!GetPriestList(out List<ListElementData> list))
        {
            return false;
        }
        
        FishmanSaveModule saveData = SaveUtils.SaveData.GetModule<FishmanSaveModule>();
        
        // Counts incomplete treatment entries whose character the save module reports as treated
        // fishman.
        int count = list.Count(pd => pd is PriestTreatmentData t && !t.isComplete && saveData.GetTreatedFishman(t.character.Id, out _));
        return count >= minInclusive && count <= maxInclusive;
    }
}

[Serializable]
public class FishmanLetGoCondition : PriestFishmanConditions
{
    [SerializeField]
    private int minInclusive;
    [SerializeField]
    private int maxInclusive;

    public override bool Evaluate()
    {
        if (!GetPriestList(out List<ListElementData> list))
            return false;
        
        FishmanGameplayModule fishmanData = GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>();
        FishmanSaveModule saveData = MiteZa.SaveSystem.SaveUtils.SaveData.GetModule<FishmanSaveModule>();
        
        // An incomplete entry counts when its character has a nonzero transform level or is saved
        // as fully transformed.
        int count = list.Count(pd => pd is PriestTreatmentData t && !t.isComplete && (fishmanData.GetTransformLevel(t.character) != 0 || saveData.IsFullyTransformed(t.character.Id)));
        return count >= minInclusive && count <= maxInclusive;
    }
}

[Serializable]
public class FishmanKilledCondition : PriestFishmanConditions
{
    [SerializeField]
    private int minInclusive;
    [SerializeField]
    private int maxInclusive;

    public override bool Evaluate()
    {
        if (!GetPriestList(out List<ListElementData> list))
            return false;
        
        FishmanSaveModule saveData = SaveUtils.SaveData.GetModule<FishmanSaveModule>();
        // Counts incomplete treatment entries whose character the save module records as a dead
        // fishman.
        int count = list.Count(pd => pd is PriestTreatmentData t && !t.isComplete && saveData.GetDeadFishman(t.character.Id, out _));
        
        return count >= minInclusive && count <= maxInclusive;
    }
}

#endregion
