/*
 * Wires a UI button to open the game's Steam store page in the Steam overlay. RemoveAllListeners
 * runs first, so OpenStore becomes the button's only click handler.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class SteamPageButton : MonoBehaviour
{
    [SerializeField] private Button storeButton;

    private void Awake()
    {
        storeButton.onClick.RemoveAllListeners();
        storeButton.onClick.AddListener(this.OpenStore);
    }

    private void OpenStore()
    {
        try
        {
            // Nothing happens when Steam is not initialized or the overlay is disabled, and any
            // Steamworks exception is logged rather than propagated.
            if (SteamManager.Initialized && SteamUtils.IsOverlayEnabled())
            {
                SteamFriends.ActivateGameOverlayToWebPage($"https://store.steampowered.com/app/2547090/?utm_source=DoNoHarm", EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Modal);
            }
        }
        catch (System.Exception error)
        {
            Debug.LogException(error);
        }
    }
}
