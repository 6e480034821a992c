/*
 * Keeps a group of TextMeshPro labels at one shared font size. Each label is switched to
 * auto-sizing with its maximum at commonSize. After each language change, the smallest size that
 * auto-sizing picks becomes the maximum for every label. Start subscribes to the localization
 * module, sets up auto-sizing and runs the first pass; OnDestroy unsubscribes only if the module
 * can still be found.
 */
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TMPro;
using UnityEngine;

public class ConsistentTextSizeManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI[] controlledComponents;
    [SerializeField] private float commonSize;

    private void Start()
    {
        var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
        localizationModule.OnLanguageUpdated += OnLanguageUpdated;
        SetAutoSizes();
        UpdateSizes();
    }

    private void SetAutoSizes()
    {
        float commonMaxSize = this.commonSize;
        // The minimum is a tenth of the shared size, e.g. 40 gives 4, and is written only to
        // labels that were not already auto-sizing, so existing minimums are kept.
        float commonMinSize = this.commonSize * 0.1f;

        foreach (var c in controlledComponents)
        {
            c.fontSizeMax = commonMaxSize;
            if (!c.enableAutoSizing)
            {
                c.fontSizeMin = commonMinSize;
                c.enableAutoSizing = true;
            }
        }
    }

    private void OnDestroy()
    {
        if (GameModulesHandler.GlobalModules.TryGetModule<LocalizationModule>(out var localizationModule))
        {
            localizationModule.OnLanguageUpdated -= OnLanguageUpdated;
        }
    }

    private void OnLanguageUpdated()
    {
        this.DoAtTheEndOfFrame(UpdateSizes);
    }
    
    private void UpdateSizes()
    {
        // Every label gets the full shared size as its cap again and is re-meshed, so fontSize
        // shows what auto-sizing fits for the current text rather than the previous common cap.
        foreach (var c in controlledComponents)
        {
            c.fontSizeMax = commonSize;
            c.ForceMeshUpdate();
        }
        // For example, fitted sizes 30, 24 and 36 with commonSize 32 give 24 as the cap for all
        // labels. Min throws on an empty array, so at least one label must be assigned.
        var newCommonTextSize = Mathf.Min(controlledComponents.Min(c => c.fontSize), commonSize);
        foreach (var c in controlledComponents)
        {
            c.fontSizeMax = newCommonTextSize;
        }
    }
}
