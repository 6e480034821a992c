/*
 * Global module that picks the active profile name when it starts: the Steam user ID's string form
 * when Steam is running, otherwise the name last stored in PlayerPrefs. SaveUtils builds its save
 * folder from this name.
 */
using MiteZa.GameModules;
using Steamworks;
using UnityEngine;

namespace MiteZa.Common.Profile
{
    public class ProfileModule : GameModule
    {
        private const string LastProfilePlayerPrefsKey = "LastProfile";
        
        private ProfileInfo _profileInfo;

        public IReadOnlyProfile Profile => _profileInfo;

        public override void Start()
        {
            Debug.Log("Start profile module");
            if (SteamAPI.IsSteamRunning())
            {
                Debug.Log("Steam is running");
                SetProfile(new ProfileInfo(SteamUser.GetSteamID().ToString()));
            }
            else
            {
                Debug.Log("Steam is not running");
                // Falls back to a fixed name when no profile name was ever stored.
                SetProfile(new ProfileInfo(PlayerPrefs.GetString(LastProfilePlayerPrefsKey, "BadProfile")));
            }
        }

        public void SetProfile(ProfileInfo argProfileInfo)
        {
            _profileInfo = argProfileInfo;
            // Persisting the name here lets a later run without Steam reuse whichever profile was
            // set last.
            PlayerPrefs.SetString(LastProfilePlayerPrefsKey, argProfileInfo.ProfileName);
        }
    }
}
