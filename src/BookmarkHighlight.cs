/*
 * Shows or hides a sprite icon on a bookmark in response to the highlight-bookmarks input event.
 * The subscription lasts from OnEnable to OnDisable. CopyState lets one highlight mirror another's
 * sprite name, icon text and highlighted state.
 */
using MiteZa.GameModules;
using TMPro;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

public class BookmarkHighlight : MonoBehaviour
{
    [SerializeField] private TMP_Text iconAsText;
    [SerializeField] private string spriteName;

    private bool isHighlighted;

    public string IconSpriteName => this.spriteName;

    private void OnEnable()
    {
        GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnHighlightBookmarks += this.DoHighlight;
        
        // Events missed while disabled are not replayed, so on enable the icon is forced hidden
        // unless it was already highlighted.
        if (!this.isHighlighted)
        {
            this.DoHighlight(false);
        }
    }

    private void DoHighlight(bool argIsHighlight)
    {
        this.isHighlighted = argIsHighlight;
        this.iconAsText.gameObject.SetActive(this.isHighlighted);
    }

    private void OnDisable()
    {
        GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.OnHighlightBookmarks -= this.DoHighlight;
    }
    
    public void CopyState(BookmarkHighlight argOther)
    {
        this.spriteName = argOther.spriteName;
        this.iconAsText.text = argOther.iconAsText.text;
        this.DoHighlight(argOther.isHighlighted);
    }

    public void SetIcon(string argIcon)
    {
        // Writes a TextMeshPro sprite tag; for example "heart" becomes <sprite name="heart">.
        // spriteName is not changed, so IconSpriteName still returns the serialized name.
        this.iconAsText.text = $"<sprite name=\"{argIcon}\">";
    }

    private void OnValidate()
    {
        // Editor-time preview of the serialized sprite name. It is skipped when the name is blank
        // or no text component is assigned.
        if (!string.IsNullOrWhiteSpace(this.spriteName) && this.iconAsText)
        {
            this.iconAsText.text = $"<sprite name=\"{this.spriteName}\">";
        }
    }
}
