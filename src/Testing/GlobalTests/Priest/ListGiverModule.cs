/*
 * PriestGameModule restores its list data from the characters save module on Start. Its setters
 * turn treatment pairs, medicine tasks and localized notes into paper entries and add them under a
 * paper key. CheckMedicineInstruction finds the first medicine entry in the default list that
 * matches the patient and the medicine used, and marks it complete. It reports whether a match was
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.PriestGameplay;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.SaveModules;
using Testing.GlobalTests.Priest;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.ListGiver;


namespace Testing.GlobalTests.Priest
{
    [Serializable]
    public class ListSaveDTO
    {
        public string[] dataType;
        public string[] data;
    }

    public class PriestGameModule : ListGiverModule
    {
        
        public ListData GetPriestNotes(string key = null)
        {
            return GetData(key);
        }

        public override void Start()
        {
            // The saved list is restored and listeners are notified before base.Start runs.
            listData = SaveUtils.SaveData.GetModule<BaseCharactersSaveModule>().DeserializePriestList();
            InvokeListUpdated(true);
            base.Start();
        }

        public void SetTreatmentList(List<CharacterTreatmentPair> argList, string paperKey)
        {
            // Select is lazy, so the entries are built when AddList enumerates them. Every symptom
            // entry starts with isComplete set to false.
            IEnumerable<PriestSymptomData> symptomDatas = argList.Select(d => new PriestSymptomData()
            {
                character = d.CharacterInfoObject,
                symptoms = d.symptoms,
                isComplete = false
            });
            
            AddList(symptomDatas, paperKey);
        }

        public void SetMedicinesList(List<CharacterMedicinesTask> argList, string paperKey)
        {
            var ar = argList.Select(d => new PriestMedicineData()
            {
                character = d.character,
                medicines = d.medicines.ToArray()
            });
            AddList(ar, paperKey);
        }
        
        public void SetNotesList(LocalizedField[] argNotes, string paperKey)
        {
            IEnumerable<NoteData> notes = argNotes.Select(n => new NoteData()
            {
                note = n,
            });

            AddList(notes, paperKey);
        }

        public bool CheckMedicineInstruction(PatientModel patient, Medicine usedMedicine)
        {
            // A null key requests the default list. If that list or its paperData is null, the ?.
            // chain yields null and the method returns false.
            var elementData = GetPriestNotes()?.paperData.FirstOrDefault((pd) =>
            {
                if (pd is PriestMedicineData medData)
                {
                    return medData.CheckAdministerPriestMedicine(usedMedicine, patient);
                }

                return false;
            });

            if (elementData == null) return false;
            
            // Only the first matching entry is completed, so a second identical medicine entry
            // needs another call.
            Complete(elementData);
            return true;
        }
    }
}
