/*
 * Speaks either text or an FMOD event, each call returning a float; Stop halts speaking.
 */
using FMODUnity;

namespace TrustYourDoctor.Core.NewDialogueSystem {
    public interface IDialogueSpeaker {
        public float Speak(string spokenDialogue);
        public float Speak(EventReference sound);
        public void Stop();
    }
}
