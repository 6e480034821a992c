/*
 * Shows a patient's spoken reactions to treatment-score changes and to all treatment slots being
 * used. It uses either its own view or the main presenter's view under the treatment viewport. For
 * each reaction it swaps the view's speaker to a treatment speaker and restores the main speaker
 * when the line finishes. The main presenter must be initialized first, since its speaker is read
 * here.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.Dialogues;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.Core.NewDialogueSystem
{
    public class TreatmentResponsePresenter : DialoguePresenter
    {
        [SerializeField] [SerializeReference] [PolymorphEditor]
        private TreatmentResponse treatmentResponse;
        
        private float previousDelta;
        private IDialogueSpeaker speaker;
        private IDialogueSpeaker mainSpeaker;
        private string vp;
        
        /// <summary>
        /// Left empty so this presenter never hides or shows a view it may share with the main
        /// presenter.
        /// </summary>
        public override void HideDialogue()
        {
        }

        public override void ShowDialogue()
        {
        }

        public override string Viewport => vp;

        public override void Initialize(CharacterPresenter charPresenter, CharacterModel cm)
        {
            // Non-patients return before base.Initialize, so no subscriptions are made and Dispose
            // has nothing to remove.
            if(cm is not PatientModel patient)
                return;
            
            
            base.Initialize(charPresenter, cm);
            patient.TreatmentModel.OnScoreValueDelta += OnScoreDelta;
            patient.TreatmentModel.treatmentStoryModel.OnAllSlotsUsed += OnSlotsFull;
            mainSpeaker = (charPresenter.GetDialoguePresenter("main") as MainDialoguePresenter).Speaker;
            speaker = GenerateSpeaker(mainSpeaker);
            // No view of its own means no prefab was set, so it borrows main's view and uses the
            // treatment viewport key. With its own view, the speaker restored after each line is
            // the treatment speaker as well.
            if (dialogueView == null)
            {
                dialogueView = charPresenter.GetDialoguePresenter("main").View;
                vp = "treatment";
            }
            else
            {
                vp = dialogueView.ViewportKey;
                mainSpeaker = speaker;
            }
            treatmentResponse?.Init();
        }

        private void OnSlotsFull()
        {
            if(!enabled)
                return;
            
            var entry = treatmentResponse?.GetFullSlotsResponse();
            var treatmentModel = ((PatientModel) characterModel).TreatmentModel;
            // Only for a living patient whose score is below 3. The entry goes through the
            // dialogue model after a delay of 1 and restores the speaker when done.
            if (entry != null && !treatmentModel.IsDead && treatmentModel.TreatmentScore < 3)
            {
                Singleton<GameModuleManager>.Instance.DoAfterTime(1, ()=>
                {
                    characterModel.DialogueModel.AddEntry(entry, null, OnFinish);
                });
            }
        }

        private void OnScoreDelta(float argDelta)
        {
            if(!enabled)
                return;
            
            // The response depends on this delta, the current score and the previous delta.
            // previousDelta is updated afterwards so the next call sees this one.
            var entry = treatmentResponse?.GetResponseEntry(argDelta, ((PatientModel) characterModel).TreatmentModel.TreatmentScore, previousDelta);
            previousDelta = argDelta;
            if (entry != null)
            {
                dialogueView.Speaker = speaker;
                dialogueView.SetDialogueEntry(entry.GetMessage(), 0, OnFinish);
            }
        }
        
        private void OnFinish()
        {
            dialogueView.Speaker = mainSpeaker;
        }

        protected virtual IDialogueSpeaker GenerateSpeaker(IDialogueSpeaker mainSpeaker)
        {
            return new TreatmentCharacterSpeaker(((PatientModel)characterModel), mainSpeaker);
        }
    }
    
    /// <summary>
    /// Speaker used for treatment reactions: both Speak overloads return a fixed 3, and Stop does
    /// nothing.
    /// </summary>
    public class TreatmentCharacterSpeaker : IDialogueSpeaker
    {
        private readonly PatientModel pm;
        private readonly IDialogueSpeaker mainSpeaker;

        public TreatmentCharacterSpeaker(PatientModel pm, IDialogueSpeaker mainSpeaker)
        {
            this.pm = pm;
            this.mainSpeaker = mainSpeaker;
        }

        
        public float Speak(string spokenDialogue)
        {
            return 3;
        }

        public float Speak(FMODUnity.EventReference sound)
        {
            return 3;
        }

        public void Stop()
        {

        }
    }
}
