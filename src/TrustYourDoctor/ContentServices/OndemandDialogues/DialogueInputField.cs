/*
 * One editable dialogue row: a text box, a wait-time box and a remove button, whose values are
 * read by the DialogueInputManager that spawned it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.ContentServices.OndemandDialogues
{
    public class DialogueInputField : MonoBehaviour
    {
        [SerializeField] private Button removeButton;
        [SerializeField] private TMP_InputField textInput;
        [SerializeField] private TMP_InputField waitTimeInput;

        public void Init(DialogueInputManager manager)
        {
            // Clearing first means a second Init call leaves one listener, not two.
            removeButton.onClick.RemoveAllListeners();
            removeButton.onClick.AddListener(() =>
            {
                Debug.Log("remove");
                manager.RemoveField(this);
            });
        }

        /// <summary>
        /// Returns the typed text and wait time; a wait time that float.TryParse rejects, such as
        /// an empty box, comes back as -1.
        /// </summary>
        public (string, float) GetDialogueParams()
        {
            if(float.TryParse(waitTimeInput.text, out float result))
            {
                return (textInput.text, result);
            }
            else
            {
                return (textInput.text, -1);
            }
        }
    }
}
