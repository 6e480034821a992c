// Stand-in for Steamworks.NET's SteamManager component (global namespace): it asks Steam to start and is initialized while the stand-in's Steam runs.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;
    private bool initialized;

    public static bool Initialized => instance != null && instance.initialized;

    // Public because the bootstrap calls it itself; a second call (or a second manager) changes nothing.
    public void Awake()
    {
        if (instance != null) return;
        instance = this;
        // Kept across scene loads, so Steam stays initialized after the boot scene.
        DontDestroyOnLoad(gameObject);
        initialized = SteamAPI.Init();
        if (!initialized) Debug.LogWarning("[Steamworks] SteamAPI.Init() failed: Steam is not running.");
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
