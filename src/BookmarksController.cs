using System.Collections.Generic;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;

/// <summary>
/// Keeps the codex bookmarks on the side of the book their page lies on: pages up to the left
/// page of the open spread hang on the left, later pages on the right.
/// </summary>
public class BookmarksController : MonoBehaviour
{
    [SerializeField] private IllnessCodexView codexView;
    [SerializeField] private BookmarksContainer leftContainer;
    [SerializeField] private BookmarksContainer rightContainer;
    [SerializeField] private float space;
    [SerializeField] private List<Bookmark> bookmarks = new();

    private void Awake()
    {
        foreach (var bookmark in bookmarks)
        {
            bookmark.bookmarksController = this;
        }
    }

    public void UpdateBookmarks()
    {
        var leftPage = codexView.CurrentPages.x;

        foreach (var bookmark in bookmarks)
        {
            var container = bookmark.page <= leftPage ? leftContainer : rightContainer;
            container.SetToContainer(bookmark.transform, bookmark.indexFromTop, space);
        }
    }

    /// <summary>
    /// Takes the bookmark of the page out of the book and the save, and tells the codex.
    /// </summary>
    public void RemoveBookmark(int argPage)
    {
        var bookmark = bookmarks.Find(b => b.page == argPage);
        if (!bookmark)
        {
            return;
        }

        bookmarks.Remove(bookmark);
        Destroy(bookmark.gameObject);

        SaveUtils.SaveData.GetModule<CodexSaveModule>().bookmarks?.Remove(argPage);
        GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokeBookmarkRemoved(argPage);
    }
}
