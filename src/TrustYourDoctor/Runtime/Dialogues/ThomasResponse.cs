/*
 * Dialogue response for one character whose replies change when a global flag is set. Without the
 * flag, every call falls through to the default response behaviour. With it, Init loads the
 * patient's past treatment records and gathers which medicine categories, colors, doses and cult
 * medicine were already given. Each response then checks the newest treatment slot against those
 * sets: a repeat yields a neutral line and anything new yields a positive one, and new choices are
 * added to the sets. Init must run before any response call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.Variables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Dialogues
{
    [Serializable]
    public class ThomasResponse : ShowDefaultResponse
    {
        [SerializeField]
        TreatmentResponseDatabase crazyResponseDatabase;

        [SerializeField]
        string crazyFlag;

        PatientModel patientModel;

        /// <summary>
        /// Used-medicine sets filled by Init and grown by OverlapsAnyPreviousTreatment, so one
        /// repeat check also affects later checks in the same treatment.
        /// </summary>
        List<IllnessCategory> usedMain;
        bool cultUsed;
        List<IllnessHealthType> usedColor;
        List<IllnessDose> usedParity;
        
        bool isCrazy;
        
        public override TreatmentResponseDatabase Database => base.Database;

        public override void Init()
        {
            isCrazy = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().HasFlags(crazyFlag);
            
            Debug.Log($"Thomas override is {isCrazy}");
            if (!isCrazy)
                return;
            
            // The flagged path needs the visitor outside to be a PatientModel; otherwise it logs
            // and throws, since `throw null` raises a NullReferenceException.
            if (!GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetOutsideProcess<VisitorProcess>(out var visitor) ||
                visitor.Visitor is not PatientModel patient)
            {
                Debug.LogError($"Jordani cagirin");
                throw null;
            }

            patientModel = patient;
            
            var currentDay = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            // Records are requested for this patient's id with 1 and the current day; a null or
            // empty result gives empty sets, so the first treatment never counts as a repeat.
            var pastRecords = SaveUtils.SaveData.GetModule<CharactersSaveModule>()
                .GetTreatmentRecords(patient.CharacterInfo.Id, 1, currentDay)?.ToArray();
            if (pastRecords.IsNullOrEmpty())
            {
                Debug.LogError($"Casey record elemeyib monkaS");
                usedMain = new();
                cultUsed = false;
                usedColor = new();
                usedParity = new();
                return;
            }

            var pastMedicines = pastRecords
                .SelectMany(r => r.Medicines)
                .ToArray();
            
            usedMain = pastMedicines
                .OfType<MainMedicine>()
                .Select(m => m.illnessCategory)
                .ToList();
            
            // Mixed medicines add each component's illness category to the same list as plain main
            // medicines, so a component repeats a main medicine and the reverse.
            usedMain.AddRange(pastMedicines
                .OfType<MixedMedicine>()
                .SelectMany(m => m.medicines.Select(mixMain => mixMain.illnessCategory)));

            cultUsed = pastMedicines.Any(m => m is CultMedicine);

            usedColor = pastMedicines
                .OfType<ColorMedicine>()
                .Select(m => m.healthType)
                .ToList();

            usedParity = pastMedicines
                .OfType<ParityMedicine>()
                .Select(m => m.dose)
                .ToList();

            usedMain.DebugCollection("Used main: ");
            usedColor.DebugCollection("Used color: ");
            usedParity.DebugCollection("Used parity: ");
            Debug.Log($"Cult used {cultUsed}");
        }

        public override IDialogueEntry GetResponseEntry(float argScoreDelta, float argScore, float? argPreviousDelta)
        {
            if (!isCrazy)
                return base.GetResponseEntry(argScoreDelta, argScore, argPreviousDelta);

            // Checking the newest slot also records it, so reusing a medicine later in the same
            // visit yields the neutral line.
            if (OverlapsAnyPreviousTreatment())
                return crazyResponseDatabase.neutralContainer.entryContainer.dialoguePhrases.RandomElement();
            
            return crazyResponseDatabase.positiveChangeContainer.entryContainer.dialoguePhrases.RandomElement();
        }

        public override IDialogueEntry GetFullSlotsResponse()
        {
            if (!isCrazy)
                return base.GetFullSlotsResponse();
            
            // Null when the flag is set, in place of the default full-slots reply.
            return null;
        }

        bool OverlapsAnyPreviousTreatment()
        {
            var slotCount = patientModel.TreatmentModel.treatmentStoryModel.UsedSlots;

            // No used slots means nothing to compare, which counts as new and yields the positive
            // line.
            if (slotCount <= 0)
                return false;
            
            var lastTreatment = patientModel.TreatmentModel.treatmentStoryModel.GetSlot(slotCount - 1);

            var foundSame = false;
            if (lastTreatment.medicine is MainMedicine main)
            {
                foundSame = usedMain.Contains(main.illnessCategory);
                if(!foundSame)
                    usedMain.Add(main.illnessCategory);
            }
            else if (lastTreatment.medicine is CultMedicine cult)
            {
                // Cult medicine is tracked as a single yes or no, so any second use counts as a
                // repeat.
                foundSame = cultUsed;
                cultUsed = true;
            }
            else if (lastTreatment.medicine is ColorMedicine color)
            {
                foundSame = usedColor.Contains(color.healthType);
                if(!foundSame)
                    usedColor.Add(color.healthType);
            }
            else if (lastTreatment.medicine is ParityMedicine parity)
            {
                foundSame = usedParity.Contains(parity.dose);
                if(!foundSame)
                    usedParity.Add(parity.dose);
            }
            else if (lastTreatment.medicine is MixedMedicine mixed)
            {
                // One repeated component makes the whole mix a repeat, yet unseen components are
                // still added; a mix of used X and new Y returns true and records Y.
                foreach (var m in mixed.medicines)
                {
                    if (usedMain.Contains(m.illnessCategory))
                        foundSame = true;
                    else
                        usedMain.Add(m.illnessCategory);
                }
            }
            else
            {
                // Medicine types outside the five handled kinds never count as repeats.
                foundSame = false;
            }

            return foundSame;
        }
    }
}
