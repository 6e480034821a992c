/*
 * Tutorial subtitle widget. Setting a context stores it when it is a LocalizedField and plays the
 * popup sound, or clears it otherwise, and then refreshes the subtitle. SetSkippable connects one
 * skip handler to both the skip button and the gamepad alternate action, and SetUnskippable
 * removes both. _gamepadSkip remembers the subscribed gamepad handler, so at most one is on the
 * event bus at a time.
 */
using System;
using MiteZa.Core;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using FMODUnity;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.UI;

public class TutorialTextWidget : Widget
{
    [SerializeField] private LocalizedText subtitleText;
    [SerializeField] private Button skipButton;
    [SerializeField] private GameObject skipVisualAid;
    [SerializeField] private EventReference popupSound;
    [SerializeField] private EventReference clickSound;

     private LocalizedField _context;
    public LocalizedField CurrentContext => _context;

    // Gamepad skip handler currently on the event bus, so it can be removed when the step changes.
    private Action _gamepadSkip;

    protected override void OnContextSet()
    {
        // Any other context, including null, clears the stored field; the popup sound plays only
        // for a LocalizedField.
        if (ContextObject is LocalizedField context)
        {
            _context = context;
            AudioManager.instance.PlayOneShot(popupSound);
        }
        else
        {
            _context = null;
        }

        UpdateUI();
    }

    public void SetSkippable(Action onSkip)
    {
        if (!skipButton)
        {
            Debug.LogError($"Tutorial widget {key} has no skip button!");
            return;
        }
        
        // The same local function serves the button and the gamepad, so either path plays the
        // click, runs onSkip and drops the gamepad subscription.
        void OnSkip()
        {
            Debug.Log("Skip");
            AudioManager.instance.PlayOneShot(clickSound);
            onSkip?.Invoke();
            // Removal works because this delegate has the same method and closure as the one
            // stored in _gamepadSkip.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnGamepadAltAction -= OnSkip;
        }

        // Clears earlier listeners so repeated calls do not stack skip actions on the button.
        skipButton.onClick.RemoveAllListeners();
        skipButton.onClick.AddListener(OnSkip);

        if (skipVisualAid)
        {
            skipVisualAid.SetActive(true);
        }
        
        // Drops the previous step's handler before storing the new one; removing a null handler
        // does nothing.
        GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnGamepadAltAction -= _gamepadSkip;
        _gamepadSkip = OnSkip;
        GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnGamepadAltAction += _gamepadSkip;
    }

    /// <summary>
    /// Clears the button listeners and removes any gamepad subscription added by SetSkippable.
    /// </summary>
    public void SetUnskippable()
    {
        if (_gamepadSkip != null)
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnGamepadAltAction -= _gamepadSkip;
            _gamepadSkip = null;
        }

        if (skipButton)
        {
            skipButton.onClick.RemoveAllListeners();
        }

        if (skipVisualAid)
        {
            skipVisualAid.SetActive(false);
        }
    }

    private void UpdateUI()
    {
        // The stored field, possibly null, is passed straight to the subtitle.
        subtitleText.SetField(_context);
    }
}
