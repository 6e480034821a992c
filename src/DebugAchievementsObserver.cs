/*
 * Two achievement observers react to stat changes and unlocks. One saves them in PlayerPrefs,
 * keying stats as "s_" plus the stat's API name and unlocks as "a_" plus the achievement name,
 * with the string "true" marking an unlock. The other shows each event as a notification in a
 * debug widget, opening the widget first if it is not already open.
 */
using System;
using MiteZa.Runtime.Achievements;
using MiteZa.GameModules;
using MiteZa.Core.UI;
using UnityEngine;

public class PlayerPrefsAchievementsObserver : IAchievementModuleObserver
{
    public void OnStatChanged(string argApiName, float argValue)
    {
        AchievementsDatabase database = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().Database;
        int statIndex = database.StatIndex(argApiName);
        Stat stat = database.Stats[statIndex];
        switch (stat.statType)
        {
            case Stat.StatType.Int:
                // Int stats are truncated, so 2.9 is saved as 2.
                PlayerPrefs.SetInt($"s_{stat.apiName}", (int)argValue);
                break;
            case Stat.StatType.Avgrate:
            // Avgrate stats are saved as plain floats, the same way as Float stats.
            case Stat.StatType.Float:
                PlayerPrefs.SetFloat($"s_{stat.apiName}", argValue);
                break;
            // Any other stat type throws instead of saving.
            default: throw new ArgumentOutOfRangeException();
        }
    }

    public void OnAchievementUnlocked(string argApiName)
    {
        PlayerPrefs.SetString($"a_{argApiName}", "true");
    }
}

public class DebugAchievementsObserver : IAchievementModuleObserver
{
    public void OnStatChanged(string argApiName, float argValue)
    {
        UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
        if(!uiModule.GetWidget("AchievementsDebug", out AchievementDebugWidget widget))
        {
            uiModule.ShowWidgetAtOnce("AchievementsDebug", null);
        }

        // Fetched again after showing, since the out value from a failed first lookup is not the
        // widget.
        uiModule.GetWidget("AchievementsDebug", out widget);
        widget.ShowNotification($"Stat changed: {argApiName}\nValue: {argValue}");
    }

    public void OnAchievementUnlocked(string argApiName)
    {
        UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
        if (!uiModule.GetWidget("AchievementsDebug", out AchievementDebugWidget widget))
        {
            uiModule.ShowWidgetAtOnce("AchievementsDebug", null);
        }

        uiModule.GetWidget("AchievementsDebug", out widget);
        widget.ShowNotification("Achieved: " + argApiName);
    }
}
