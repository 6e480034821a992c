/*
 * Story event asset describing a scripted visit as an ordered list of steps, run by a programmable
 * visitor process. Reading VisitorProcess builds the visitor in one of three ways. Without a
 * character there is none. A non-patient gets a plain character model. A patient gets an illness,
 * the fishman check and a treatment model carrying the income settings. The calendar advances
 * linearly and the result is always positive.
 */
using JetBrains.Annotations;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Utilities;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.StorySystem.FlowRules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [CreateAssetMenu(fileName = "New ProgrammableEvent", menuName = "TrustYourDoctor/Story/Event/Programmable Event")]
    public class ProgrammableEvent : StoryEvent
    {
        /// <summary>
        /// When set, the visitor process stops the clock for the whole event and sets its scale
        /// back to 1 afterwards.
        /// </summary>
        [SerializeField] public bool freezesTime;

        /// <summary>
        /// Has an effect only when a character is assigned.
        /// </summary>
        [Header("Illness")] public bool isPatient;

        [SerializeField]
        private FishmanVisit fishmanVisitRule = FishmanVisit.None;
        
        /// <summary>
        /// After a patient leaves alive, their character is added back to the random queue.
        /// </summary>
        public bool returnToRandomPool;
        
        /// <summary>
        /// When set, predefinedState is passed to the treatment model as its starting state;
        /// otherwise null is passed.
        /// </summary>
        [SerializeField] private bool hasPredefinedState;
        
        [SerializeField] private float predefinedState;

        public Illness[] illnesses;
        
        public Difficulty difficulty;

        /// <summary>
        /// These income values are copied onto the treatment model for patient visits and have no
        /// effect on non-patient visits.
        /// </summary>
        [Header("Money income")]
        [SerializeField] private float incomeMultiplier;
        [SerializeField] private float additionalIncome = 0;
        [SerializeField] private float additionalIncomeIfTreated = 0;

        public override IFlowRule FlowRule => new CalendarLinearFlowRule();

        public override VisitorProcess VisitorProcess
        {
            get
            {
                // Stays null when no character is assigned, which gives a process with no visitor
                // view.
                CharacterModel characterModel = null;

                if (character)
                {
                    if (!isPatient)
                    {
                        characterModel = new CharacterModel(character);
                    }
                    else
                    {
                        // An empty list draws a random illness at the fixed difficulty; this event
                        // has no random difficulty option. The illness is chosen before the
                        // fishman check.
                        Illness illness = illnesses.Length == 0 ? RandomUtility.RandomIllness(difficulty) : illnesses.RandomElement().Clone();
                        var characterInfo = character;
                        bool isFishman;

                        var fishmanModule = GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>();
                        // Same fishman rule as the patient event: Forced always makes a fishman,
                        // None asks the module, and any other value never does.
                        if (fishmanVisitRule == FishmanVisit.Forced)
                        {
                            fishmanModule.ForceFishman(ref characterInfo);
                            isFishman = true;
                        }
                        else if (fishmanVisitRule == FishmanVisit.None)
                        {
                            isFishman = fishmanModule.TryGetFishman(ref characterInfo);
                        }
                        else
                        {
                            isFishman = false;
                        }

                        // Unlike the patient event, this path draws no character from the save
                        // data, applies no pre-visit medicine and does not touch the random queue.
                        PatientModel patientModel = new(characterInfo)
                        {
                            IsFishman = isFishman
                        };

                        patientModel.TreatmentModel = new TreatmentModel(illness, patientModel, difficulty, null,
                            hasPredefinedState ? predefinedState : null)
                        {
                            incomeMultiplier = incomeMultiplier,
                            additionalIncome = additionalIncome,
                            additionalIncomeIfTreated = additionalIncomeIfTreated
                        };

                        characterModel = patientModel;
                    }
                }

                return new ProgrammableVisitorProcess(characterModel, this);
            }
        }

        /// <summary>
        /// Executed in list order by the visitor process. The index of the step in progress also
        /// decides whether the medical card can be signed.
        /// </summary>
        [Header("Steps")]
        public System.Collections.Generic.List<ProgrammableStep> programmableSteps = new();

        public override string GetResult(VisitorProcess argProcess) => "positive";
    }
}
