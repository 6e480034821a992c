/*
 * Lets the player compose a dialogue on demand. The player picks a character from a dropdown and
 * fills rows in the DialogueInputManager. Submitting writes the character and lines onto a
 * dialogue event asset loaded from Resources, then queues that asset's path in the event save
 * module. Keyboard cheats are paused when the context is set and resumed when the widget is
 * destroyed. Both submit and close leave through the UI module's widget command undo.
 */
using System.Linq;
using TrustYourDoctor.Character;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Cheats;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.Settings;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.StorySystem.Events;
using TrustYourDoctor.UI.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.ContentServices.OndemandDialogues
{
    public class OnDemandDialogueWidget : Widget
    {
        [SerializeField] private DropdownSettingsField characterSelectionField;
        [SerializeField] private DialogueInputManager inputManager;
        [SerializeField] private Button submitButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private CharacterInfoObject[] possibleCharacters;
        /// <summary>
        /// Resources path of the StaticDialogueEvent asset that submit fills in and whose path is
        /// queued.
        /// </summary>
        [Header("references")]
        [SerializeField] private string eventResourcePath;

        private ReactiveField<int> selectedCharacter;

        protected override void OnContextSet()
        {
            if (GameModulesHandler.GameModules.TryGetModule<KeyboardCheatsModule>(out var cheatModule))
            {
                cheatModule.Pause = true;
            }

            // Each context set starts the selection back at the first character.
            selectedCharacter = new ReactiveField<int>(0);

            characterSelectionField.ClearOptions();
            // Dropdown entries are translated names in possibleCharacters order, so the selected
            // index maps straight into that array in EnqueueEvent.
            characterSelectionField.AddOptions(possibleCharacters.Select(c => c.characterName.GetTranslation()));
            characterSelectionField.Init(selectedCharacter);

            submitButton.onClick.RemoveAllListeners();
            submitButton.onClick.AddListener(() =>
            {
                // Close still runs when EnqueueEvent returns early with no lines, so an empty
                // submit just dismisses the widget.
                EnqueueEvent();
                Close();
            });

            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(() => Close());
        }

        private void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule<KeyboardCheatsModule>(out var cheatModule))
            {
                cheatModule.Pause = false;
            }
             
        }

        void EnqueueEvent()
        {
            var data = GetDialogueData();

            if (data.IsNullOrEmpty())
            {
                return;
            }
              
            // Only the path goes into the queue; the character and text are set on the loaded
            // asset object itself.
            var dialogueEvent = Resources.Load<StaticDialogueEvent>(eventResourcePath);
            dialogueEvent.character = possibleCharacters[(int) selectedCharacter];
            dialogueEvent.textContainer = new StaticTextContainer { data = data };
            var module = SaveUtils.SaveData.GetModule<EventSaveModule>();
            module.eventPathsQueue.Enqueue(eventResourcePath);
        }

        void Close()
        {
            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiModule.widgetCommand.Undo();
        }

        private DirectDialogueEntry[] GetDialogueData()
        {
            return inputManager.GetDialogueParams();
        }
    }
}
