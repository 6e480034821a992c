/*
 * Debug widget that steps through every localization key of the current language. It shows the
 * one-based position, the key itself, and applies that key to each LocalizedText in texts. A
 * language change reloads the key list and jumps back to the first key. The buttons move forward
 * or back and wrap at both ends.
 */
using System.Collections.Generic;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationTesterWidget : MonoBehaviour
{
    public List<LocalizedText> texts = new List<LocalizedText>();
    public TMP_Text phrasesCount;
    public TMP_Text keyText;
    public Button nextButton;
    public Button prevButton;
    
    public string[] keys;
    public int currentKey;
    
    private void Start()
    {
        GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().OnLanguageUpdated += OnLanguageUpdated;
        // Called once directly, so keys and the labels are filled before any language event
        // arrives.
        OnLanguageUpdated();

        nextButton.onClick.AddListener(() =>
        {
            currentKey++;
            // Wraps forward: with 5 keys, pressing next on index 4 goes to 0.
            if (currentKey >= keys.Length)
            {
                currentKey = 0;
            }
            UpdateUI();
        });
        prevButton.onClick.AddListener(() =>
        {
            currentKey--;
            if (currentKey < 0)
            {
                // Wraps backward: with 5 keys, pressing prev on index 0 goes to 4.
                currentKey = keys.Length - 1;
            }
            UpdateUI();
        });
    }

    private void OnLanguageUpdated()
    {
        var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();

        keys = localizationModule.AllKeys;
        // The old index may not fit the new key list, so it restarts at 0.
        currentKey = 0;
        UpdateUI();
    }

    private void OnDestroy()
    {
        GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().OnLanguageUpdated -= OnLanguageUpdated;
    }

    private void UpdateUI()
    {
        // Shows a one-based position, for example index 0 of 12 keys shows "1/12".
        phrasesCount.text = $"{currentKey + 1}/{keys.Length}";
        keyText.text = keys[currentKey];

        foreach (var text in texts)
        {
            text.SetKey(keys[currentKey]);
        }
    }
    
}
