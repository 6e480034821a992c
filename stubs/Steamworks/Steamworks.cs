// Stand-in for the Steamworks.NET store and sign-in service (namespace Steamworks): Steam is not running, nobody is signed in and no DLC is owned.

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
        public static bool IsSteamRunning() => false;
        public static bool Init() => false;
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => default;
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

    public static class SteamUserStats
    {
        public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
        public static bool GetStat(string pchName, out float pData) { pData = 0f; return false; }
        public static bool SetStat(string pchName, float fData) => false;
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
        public static bool SetAchievement(string pchName) => false;
        public static bool StoreStats() => false;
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
