/*
 * Saves the daily records list. Before each write it takes the list from DailyRecordsGameModule
 * when that module is loaded; otherwise whatever DailyRecords already holds is written. The list
 * is assigned by reference, not copied.
 */
using System.Collections.Generic;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [System.Serializable]
    public class DaySaveModule : SaveModule
    {
        public List<DailyRecord> DailyRecords;

        public override string GetJsonSaveData()
        {
            if (GameModulesHandler.GameModules.TryGetModule<DailyRecordsGameModule>(out var module))
            {
                DailyRecords = module.DailyRecords;
            }
            return base.GetJsonSaveData();
        }
    }
}
