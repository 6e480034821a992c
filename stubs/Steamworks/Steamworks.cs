// Stand-in for the Steamworks.NET store and sign-in service (namespace Steamworks): Steam runs with one signed-in local user (a fixed local Steam ID), SteamUserStats keeps achievements and stats by name in SteamUserStats.json under the data folder (GAME_DATA_PATH) so they last across starts, no DLC is owned and the overlay is off; only a test's own call sets Steam not running (SteamAPI.Running, until the next engine reset).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public override string ToString() => m_AppId.ToString();
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public override string ToString() => m_SteamID.ToString();
    }

    public enum EActivateGameOverlayToWebPageMode
    {
        k_EActivateGameOverlayToWebPageMode_Default = 0,
        k_EActivateGameOverlayToWebPageMode_Modal = 1
    }

    public static class SteamAPI
    {
        // Set false only by a test's own call; a fresh engine (the game's next start) has Steam running again.
        public static bool Running { get; set; } = true;

        static SteamAPI() => EngineHost.Resetting += () =>
        {
            Running = true;
            SteamUserStats.Reload();
        };

        public static bool IsSteamRunning() => Running;
        public static bool Init() => Running;
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => SteamAPI.Running ? new CSteamID { m_SteamID = 76561197960265729 } : default;
    }

    public static class SteamApps
    {
        public static int GetDLCCount() => 0;

        public static bool BGetDLCDataByIndex(int iDLC, out AppId_t pAppID, out bool pbAvailable, out string pchName, int cchNameBufferSize)
        {
            pAppID = default;
            pbAvailable = false;
            pchName = "";
            return false;
        }
    }

    // The signed-in user's stats and unlocked achievements, read from the file at the first call after a start and
    // written back by StoreStats; every name is known to this Steam, a stat starting at 0.
    public static class SteamUserStats
    {
        sealed class Store
        {
            public Dictionary<string, float> stats = new Dictionary<string, float>();
            public HashSet<string> achievements = new HashSet<string>();
        }
        static Store store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "SteamUserStats.json");
        static Store S => store ??= File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
        internal static void Reload() => store = null;

        public static bool GetStat(string pchName, out int pData)
        {
            var result = GetStat(pchName, out float value);
            pData = (int)value;
            return result;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0f;
            if (!SteamAPI.Running) return false;
            S.stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (!SteamAPI.Running) return false;
            S.stats[pchName] = fData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamAPI.Running && S.achievements.Contains(pchName);
            return SteamAPI.Running;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamAPI.Running) return false;
            S.achievements.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            if (!SteamAPI.Running) return false;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented));
            return true;
        }
    }

    public static class SteamUtils
    {
        public static bool IsOverlayEnabled() => false;
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default) { }
    }
}
