/*
 * A removable bookmark built on BookmarkBase. Each instance gets its own material so a texture can
 * be assigned to one bookmark alone. When removable, the bookmark asks its controller to remove
 * its page and shows a remove button on hover. The bookmark and the button each check whether the
 * cursor has moved onto the other, so crossing between them keeps the button visible.
 */
using System;
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

public class Bookmark : BookmarkBase
{
    [SerializeField] private BookmarkRemoveButton removeButton;
    
    [Header("Visual")]
    [SerializeField] private Material baseMaterial;
    [SerializeField] private Renderer frontRenderer;
    [SerializeField] private Renderer backRenderer;
    
    public BookmarkHighlight highlight;
    
    [NonSerialized] public bool isRemovable = true;
    [NonSerialized] public int indexFromTop;
    [NonSerialized] public int stickerIndex = -1;
    [NonSerialized] public BookmarksController bookmarksController;
    
    private Material bookmarkMaterial;

    /// <summary>
    /// The setter writes into the material created in Awake, so it must only be used after Awake
    /// has run.
    /// </summary>
    public Texture BookmarkTexture { set => this.bookmarkMaterial.mainTexture = value; }

    private void Awake()
    {
        // One copy of the base material is shared by the front and back renderers, so setting
        // BookmarkTexture changes both faces but no other bookmark.
        this.frontRenderer.material = this.backRenderer.material = this.bookmarkMaterial = new Material(this.baseMaterial);
    }

    public void Remove()
    {
        if (this.isRemovable)
        {
            this.bookmarksController.RemoveBookmark(this.page);
        }
    }

    public override void MouseEnter()
    {
        base.MouseEnter();
        
        if (this.isRemovable)
        {
            this.removeButton?.Show();
        }
    }

    public override void MouseExit()
    {
        base.MouseExit();
        
        // The button is left shown when the cursor has moved onto the button itself; the button's
        // own exit handler hides it later.
        if (!this.isRemovable || !this.removeButton ||
            GameModulesHandler.GlobalModules.GetModule<InputModule>().Raycaster.EnteredHoverObject == this.removeButton.gameObject)
        {
            return;
        }

        this.removeButton.Hide();
    }
}
