using MiteZa.GameModules;
using TrustYourDoctor.Core.NewDialogueSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.Audio;
using TrustYourDoctor.Character;

public class SecondHeadPresenter : MainDialoguePresenter
{
    protected override IDialogueSpeaker GenerateSpeaker()
    {
        // The return value is ignored; with no outside process, process is null and the next line
        // throws.
        GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetOutsideProcess(out VisitorProcess process);
        return new BigHeadSpeaker(characterModel, process.CharacterView);
    }

    private class BigHeadSpeaker : CharacterSpeaker
    {
        public BigHeadSpeaker(CharacterModel cm, CharacterView characterView) : base(cm, characterView)
        {
        }
    }
}
