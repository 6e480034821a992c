/*
 * Runs a dialogue with the visitor currently inside the room, using a dialogue provider that each
 * subclass supplies. It throws if no ProgrammableVisitorProcess is inside. Otherwise it wraps that
 * visitor's character model and the provider in a CustomDialogueSequence and waits for it to
 * finish.
 */
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;

namespace TrustYourDoctor.StorySystem.Events
{
    public abstract class DialogueSequences : ProgrammableEventSequence
    {
        /// <summary>
        /// Subclasses return the container whose entries the dialogue plays.
        /// </summary>
        protected abstract IDialogueProvider GetDialogueProvider();

        public override IEnumerator E_Seq()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            if (visitorModule.TryGetInsideProcess<ProgrammableVisitorProcess>(out var visitorProcess) == false)
            {
                throw new System.Exception("Cannot start dialogue, because no visitor inside");
            }

            var visitorDialogueSequence =
                new CustomDialogueSequence(visitorProcess.CharacterModel, GetDialogueProvider());
            yield return visitorDialogueSequence.E_Seq();
        }
    }
}
