/*
 * Dialogue presenter whose speaker is a BigHeadSpeaker. The speaker is built from the presenter's
 * character model and, when VisitorModule has an outside process, that process's character view.
 * BigHeadSpeaker adds nothing to CharacterSpeaker; it only gives the speaker its own type.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.NewDialogueSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.Audio;
using TrustYourDoctor.Character;

public class SecondHeadPresenter : MainDialoguePresenter
{
    protected override IDialogueSpeaker GenerateSpeaker()
    {
        // With no outside process, the speaker is created without a character view.
        bool hasProcess = GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetOutsideProcess(out VisitorProcess process);
        return new BigHeadSpeaker(characterModel, hasProcess && process != null ? process.CharacterView : null);
    }

    private class BigHeadSpeaker : CharacterSpeaker
    {
        public BigHeadSpeaker(CharacterModel cm, CharacterView characterView) : base(cm, characterView)
        {
        }
    }
}
