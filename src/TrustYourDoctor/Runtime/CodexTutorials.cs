/*
 * Stores keyed tutorial notes for the codex as a ScriptableObject asset. Notes are looked up by
 * their key.
 */
using System.Linq;
using UnityEngine;

namespace TrustYourDoctor.Runtime
{
    [CreateAssetMenu(fileName = "New CodexTutorial", menuName = "Trust Your Doctor/Tutorial/Codex")]
    public class CodexTutorial : ScriptableObject
    {
        [SerializeField] private CodexTutorialNote[] codexTutorialNotes;

        public bool TryGetTutorialNote(string argKey, out CodexTutorialNote outCodexTutorialNote)
        {
            // Keys are compared exactly. When several notes share a key, the first one wins. When
            // none match, the out value is null and the method returns false.
            outCodexTutorialNote = codexTutorialNotes.FirstOrDefault(x => x.key == argKey);
            return outCodexTutorialNote != null;
        }
    }
        
    [System.Serializable]
    public class CodexTutorialNote
    {
        public string key;
        public string noteText;
    }
}
