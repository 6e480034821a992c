/*
 * Story event asset for a patient visit. Reading VisitorProcess picks the character, which may be
 * swapped for a fishman, then the difficulty and the illness. It builds the patient and treatment
 * models, applies any medicine taken before arrival, updates the random patient queue and returns
 * a patient visit process. GetResult turns whether the patient was healed into the branch result
 * for the calendar branch flow rule.
 */
using JetBrains.Annotations;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Utilities;
using TrustYourDoctor.Runtime.SaveModules;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.StorySystem.FlowRules;
using UnityEngine;


namespace TrustYourDoctor.StorySystem.Events
{
    [CreateAssetMenu(fileName = "New PatientEvent", menuName = "TrustYourDoctor/Story/Event/Patient")]
    public class PatientEvent : StoryEvent, IDialogueEvent
    {
        [Header("Dialogue")] [SerializeField] private DialogueEntryContainer dialogue;

        /// <summary>
        /// When set, the illnesses array is ignored and a random illness is drawn at the chosen
        /// difficulty.
        /// </summary>
        [Header("Illness")] public bool randomIllness;

        public Illness[] illnesses;

        [Header("Difficulty")] public bool randomDifficulty;
        public Difficulty difficulty;

        [Header("Effectors")]
        [SerializeField] private bool untickRandomPatient;
        /// <summary>
        /// Untick removes the assigned character from the random patient queue and tick adds it.
        /// Both apply only to a non-fishman visit with a character set. With both ticked, the
        /// character is removed and then added back.
        /// </summary>
        [SerializeField] private bool tickRandomPatient;

        /// <summary>
        /// None lets the fishman module decide, Forced always makes the visitor a fishman, and any
        /// other value never does.
        /// </summary>
        [SerializeField] private FishmanVisit fishmanVisitRule = FishmanVisit.None;
        
        /// <summary>
        /// When set, predefinedState becomes the treatment model's starting state and the check for
        /// medicine taken before arrival is skipped.
        /// </summary>
        [SerializeField] private bool hasPredefinedState;

        [SerializeField]
        private float predefinedState;

        public override IFlowRule FlowRule => new CalendarBranchFlowRule();

        /// <summary>
        /// An empty phrase list yields null, so the process gets no dialogue.
        /// </summary>
        public IDialogueProvider DialogueProvider =>
            dialogue.dialoguePhrases.Length == 0
                ? null
                : dialogue;

        public override VisitorProcess VisitorProcess
        {
            // Every read has side effects on the fishman module and the characters save data, so
            // each read of this property repeats them.
            get
            {
                var characterInfo = character;
                // Local copies: the fishman swap and a random difficulty change these locals and
                // leave the asset's fields as they are.
                var temporaryDifficulty = difficulty;
                var fishmanModule = GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>();
                bool isFishman;

                if (fishmanVisitRule == FishmanVisit.Forced)
                {
                    fishmanModule.ForceFishman(ref characterInfo);
                    isFishman = true;
                }
                else if (fishmanVisitRule == FishmanVisit.None)
                {
                    // The module may replace characterInfo with a fishman; the return value
                    // reports whether it did.
                    isFishman = fishmanModule.TryGetFishman(ref characterInfo);
                }
                else
                {
                    isFishman = false;
                }

                if (randomDifficulty)
                {
                    // Whether the visitor is a fishman is passed into the difficulty draw.
                    temporaryDifficulty = RandomUtility.RandomDifficulty(isFishman);
                }

                // A null or empty list falls back to a random illness at the chosen difficulty.
                // Otherwise a random listed illness is cloned.
                var illness = randomIllness || illnesses.IsNullOrEmpty()
                    ? RandomUtility.RandomIllness(temporaryDifficulty)
                    : illnesses.RandomElement().Clone();

                // With no character on the asset and no fishman, the next character from the
                // characters save module is used.
                if (!isFishman && characterInfo == null)
                {
                    characterInfo = SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters
                        .GetNextCharacter();
                }

                PatientModel patientModel = new(characterInfo)
                {
                    IsFishman = isFishman
                };

                // The treatment model and the process share the difficulty drawn above.
                patientModel.TreatmentModel = new TreatmentModel(illness, patientModel, temporaryDifficulty, null,
                    hasPredefinedState ? predefinedState : null);

                // Runs only without a predefined state. The treatment module may report medicine
                // taken before the visit, which is then applied to the new treatment model.
                if (!hasPredefinedState &&
                    GameModulesHandler.GameModules.GetModule<TreatmentModule>().MedicineUsedBeforeCome(patientModel,
                        out var medicine))
                {
                    patientModel.TreatmentModel.UseMedicine(medicine, true);
                }

                // Tests the asset's own character field, not the possibly swapped characterInfo.
                // The queue stays untouched when that field is empty or the visitor is a fishman.
                if (character && !isFishman)
                {
                    var charactersSaveModule = SaveUtils.SaveData.GetModule<CharactersSaveModule>();
                    
                    if (untickRandomPatient)
                    {
                        charactersSaveModule.Characters.RemoveFromQueue(character.Id);
                    }

                    if (tickRandomPatient)
                    {
                        charactersSaveModule.Characters.AddToQueue(character.Id, false);
                    }
                }

                // The process gets the same difficulty that was used for the illness and the
                // treatment model.
                return new PatientVisitProcess(patientModel, temporaryDifficulty, DialogueProvider);
            }
        }


        public override string GetResult(VisitorProcess argProcess)
        {
            // Returns "positive" only when the patient visit process ended healed. A process of
            // any other type throws.
            if (argProcess is not PatientVisitProcess pvProcess)
                throw new System.Exception("Something went wrong");

            if (!pvProcess.IsHealed)
                return "negative";
            
            return "positive";
        }
    }
}
