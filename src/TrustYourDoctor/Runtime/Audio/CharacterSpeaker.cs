/*
 * Adapts a character's model and view to IDialogueSpeaker. Both Speak overloads ignore their
 * argument and return a fixed 3, whether given dialogue text or an FMOD event reference.
 */
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.NewDialogueSystem;
using FMODUnity;

namespace TrustYourDoctor.Runtime.Audio
{
    public class CharacterSpeaker : IDialogueSpeaker
    {
        private CharacterModel characterModel;
        private CharacterView characterView;

        public CharacterSpeaker(CharacterModel characterModel, CharacterView characterView)
        {
            this.characterModel = characterModel;
            this.characterView = characterView;
        }

        public float Speak(string spokenDialogue) => 3f;
        
        public float Speak(EventReference sound) => 3f;

        public void Stop()
        {

        }
    }
}
