/*
 * Lets the player type a signature before starting a game mode. The mode's title key is set on
 * Awake. Each time the context is set, the input field and the start and menu buttons are rewired,
 * and the start button is enabled only while the text has non-whitespace content. Starting stores
 * the trimmed signature as the player's doctor name, raises the sign-define-end event, unhooks
 * both buttons and locks the input. The menu button unhooks both buttons and awaits the main-menu
 * action.
 */
using System;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using static MiteZa.SaveSystem.SaveUtils;
using TrustYourDoctor.MainMenu;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MiteZa.Extensions;

public class DefineSignatureWidget : Widget
{
    [SerializeField] private TMP_InputField signInputField;
    [SerializeField] private LocalizedText modeName;
    [SerializeField] private Button startButton;
    [SerializeField] private Button menuButton;

    private string signature;
    private void Awake()
    {
        modeName.SetKey(GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentGameMode.GetModeTitleKey());
    }

    protected override void OnContextSet()
    {
        // Listeners are cleared before they are added, so setting the context again does not stack
        // duplicate handlers.
        signInputField.onEndEdit.RemoveAllListeners();
        signInputField.onValueChanged.RemoveAllListeners();
        // Both end-of-edit and every keystroke go through DefineSign, so the signature and the
        // start button's state follow the text as it is typed.
        signInputField.onEndEdit.AddListener(DefineSign);
        signInputField.onValueChanged.AddListener(DefineSign);
        startButton.onClick.RemoveAllListeners();
        startButton.onClick.AddListener(StartGame);
        menuButton.onClick.RemoveAllListeners();
        menuButton.onClick.AddListener(ToMainMenu);
        // On the first context set the signature is still null, so the start button starts
        // disabled until text is entered.
        VerifyName();
    }

    private void StartGame()
    {
        SaveData.GetModule<PlayerSaveModule>().doctorName = signature;
        GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.InvokeSignDefineEnd(signature);
        // Unhooking both buttons after the event is raised keeps a second click from raising it
        // again or leaving for the menu.
        startButton.onClick.RemoveAllListeners();
        menuButton.onClick.RemoveAllListeners();
        signInputField.interactable = false;
    }

    private void DefineSign(string argSign)
    {
        signature = argSign;
        VerifyName();
    }

    private async void ToMainMenu()
    {
        menuButton.onClick.RemoveAllListeners();
        startButton.onClick.RemoveAllListeners();
        await new ToMainMenuActionContainer().RunTask();
    }

    private void VerifyName()
    {
        if (string.IsNullOrWhiteSpace(signature))
        {
            startButton.interactable = false;
            return;
        }
        
        startButton.interactable = true;
        // Trimming happens only here, so the stored name is the trimmed text, e.g. "  Doc "
        // becomes "Doc".
        signature = signature.Trim();
    }
}
