/*
 * Shows one save slot in the saves menu: its day, creation date, errors, doctor name, money and
 * game mode. Initialize must run first. It stores the save node and owning widget, and wires
 * delete through a yes/no popup and play straight to the widget. Selecting the slot reports its
 * play button to the widget as the current selection.
 */
using System.Linq;
using com.MiteZa.Misc;
using MiteZa.Core;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class SaveSlotUI : MonoBehaviour , ISelectHandler, IDeselectHandler
    {
        [SerializeField] private Button playButton;
        [SerializeField] private Button deleteButton;
        [SerializeField] private LocalizedText dayText;
        [SerializeField] private TMP_Text savedDateText;
        [SerializeField] private ErrorIndicator errorsIndicator;
        [SerializeField] private TMP_Text doctorInfoText;
        [SerializeField] private LocalizedText gameModeText;
        
        private SavesMenuWidget _savesMenuWidget;
        private SaveNode _saveNode;
        
        public SaveNode SaveNode => _saveNode;
        
        /// <summary>
        /// Both buttons call back into the stored widget with the stored node, so the slot can be
        /// reused from a pool by calling Initialize again.
        /// </summary>
        public void Initialize(SavesMenuWidget argWidget, SaveNode argSaveNode)
        {
            _saveNode = argSaveNode;
            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            _savesMenuWidget = argWidget;
            deleteButton.onClick.RemoveAllListeners();
            deleteButton.onClick.AddListener(() =>
            {
                var context = new YesNoWidget.Context()
                {
                    phaseKey = "UI/DeleteWarning",
                    yesAction = () =>
                    {
                        _savesMenuWidget.Delete(_saveNode);
                    }
                };
                // Runs through the widget command, and the popup's yes action deletes the node
                // through the saves widget.
                uiModule.widgetCommand.Execute(
                    new Argument("YesNoPopup", "Untitled"),
                    new Argument(context, "Untitled")
                );
            });
            // Play is wired only when none of the save's errors is critical. Old listeners are
            // removed first, so a reused slot with a critical error has no play listener.
            playButton.onClick.RemoveAllListeners();
            if (argSaveNode.saveErrors.Count(x => x.isCritical) == 0)
            {
                playButton.onClick.AddListener(() =>
                {
                    _savesMenuWidget.Play(_saveNode);
                });
            }

            UpdateUI();
        }

        public void OnSelect(BaseEventData eventData)
        {
            // Passes the play button rather than the slot to the widget, so navigation returns to
            // the play button.
            _savesMenuWidget.SetSelected(playButton);
        }
        
        public void OnDeselect(BaseEventData eventData)
        {
        }

        private void UpdateUI()
        {
            LocalizationModule localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            dayText.SetFormatting(_saveNode.day);
            // A DateTime left at its default has year 1 and shows as "---". Otherwise the date is
            // shown as day/month/year, four spaces, then hours and minutes.
            savedDateText.text = _saveNode.createTime.Year != 1 ? string.Format("{0:dd/MM/yyyy}    {1:HH:mm}", _saveNode.createTime, _saveNode.createTime) : "---";
            errorsIndicator.SetErrors(_saveNode.saveErrors);
            string doctorName = string.IsNullOrWhiteSpace(_saveNode.doctorName) ? "---" : _saveNode.doctorName;
            // A negative money value shows "---". For example, a doctor "Lee" with money -1 shows
            // "Dr. Lee | ---£".
            string doctorMoney = _saveNode.money < 0 ? "---" : _saveNode.money.ToString();
            doctorInfoText.text = $"Dr. {doctorName} | {doctorMoney}£";
            // The game mode text is found by the localization key built from the mode name.
            gameModeText.SetKey($"UI/{_saveNode.gameMode}_Title");
        }
    }
}
