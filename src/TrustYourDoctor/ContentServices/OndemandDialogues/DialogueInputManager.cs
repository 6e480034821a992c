/*
 * Keeps the list of dialogue rows on screen. The add button clones a template row under a parent
 * transform, and each row asks the manager to remove itself. GetDialogueParams turns the rows into
 * dialogue entries in the order they were added.
 */
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.Dialogues;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.ContentServices.OndemandDialogues
{
    public class DialogueInputManager : MonoBehaviour
    {
        [SerializeField] private Button addButton;
        [SerializeField] private DialogueInputField inputTemplate;
        [SerializeField] private Transform spawnTransform;
        List<DialogueInputField> inputFields;

        private void Awake()
        {
            inputFields = new List<DialogueInputField>();
            addButton.onClick.RemoveAllListeners();
            addButton.onClick.AddListener(AddNewField);
        }

        private void AddNewField()
        {
            var newField = Instantiate(inputTemplate, spawnTransform);
            // SetActive(true) shows the clone even when the template itself is inactive.
            newField.gameObject.SetActive(true);
            newField.Init(this);
            inputFields.Add(newField);
        }

        public void RemoveField(DialogueInputField argInputField)
        {
            // The row leaves the list before its object is destroyed, so later reads skip it.
            inputFields.Remove(argInputField);
            Destroy(argInputField.gameObject);
        }

        public DirectDialogueEntry[] GetDialogueParams()
        {
            return inputFields.Select(i =>
            {
                (string text, float time) = i.GetDialogueParams();
                return new DirectDialogueEntry(text, time);
            }).Where(data => !string.IsNullOrWhiteSpace(data.GetMessage())).ToArray();
        }
    }
}
