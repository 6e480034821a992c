/*
 * Keeps treatment medicines grouped by game day for saving. TreatmentSaveDTO maps each day to one
 * TreatmentRecord and forwards Serialize, Deserialize and Flush to every record; each record
 * converts between its live medicine list and a serialized array of medicine save objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Variables
{
    [Serializable]
    public class TreatmentSaveDTO
    {
        public SerializableDictionary<int, TreatmentRecord> records = new SerializableDictionary<int, TreatmentRecord>();

        public ICollection<TreatmentRecord> RecordValues => records.Values;

        public void Deserialize()
        {
            foreach (var record in RecordValues)
            {
                record.Deserialize();
            }
        }

        public void Flush()
        {
            foreach (var record in RecordValues)
            {
                record.Flush();
            }
        }

        public void Serialize()
        {
            foreach (var record in RecordValues)
            {
                record.Serialize();
            }
        }

        public void AddRecord(PatientModel pm)
        {
            var day = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            // Only the first patient of a day creates its record; later patients on that day
            // append their medicines to it.
            if (!records.TryGetValue(day, out var record))
            {
                record = new TreatmentRecord(pm.TreatmentModel);
                records.Add(day, record);
            }
            else
            {
                record.Medicines.AddRange(pm.TreatmentModel.treatmentStoryModel.Medicines);
            }
        }

        public IEnumerable<TreatmentRecord> FilterByDay(int minDayIncl, int maxDayIncl)
        {
            // Both bounds are inclusive: days 3 to 5 return the existing records for days 3, 4 and
            // 5.
            return records.Where(rec => rec.Key >= minDayIncl && rec.Key <= maxDayIncl)
                          .Select(rec => rec.Value);
        }
    }

    [Serializable]
    public class TreatmentRecord
    {
        public List<Medicine> Medicines => medicines;

        [SerializeField]
        private MedicineSaveDTO[] medicinesRecord;
        /// <summary>
        /// Not serialized, so after loading it must be rebuilt by Deserialize from medicinesRecord.
        /// </summary>
        [NonSerialized]
        private List<Medicine> medicines;

        public TreatmentRecord(TreatmentModel treatmentModel)
        {
            // Copies the list, so later changes to the story model's list do not alter this
            // record.
            medicines = new List<Medicine>(treatmentModel.treatmentStoryModel.Medicines);
        }

        public void Serialize()
        {
            // An empty or null list leaves medicinesRecord as it was.
            if (!medicines.IsNullOrEmpty())
            {
                medicinesRecord = medicines.Select(m => new MedicineSaveDTO(m.Serialize())).ToArray();
            }
        }

        public void Deserialize()
        {
            if (!medicinesRecord.IsNullOrEmpty())
            {
                medicines = medicinesRecord.Select(m => m.Deserialize()).ToList();
            }
            else
            {
                // No saved medicines yield an empty list, never null.
                medicines = new List<Medicine>();
            }
        }

        public void Flush()
        {
            // Drops the serialized copy; the live list is untouched.
            medicinesRecord = null;
        }
    }

    
}
