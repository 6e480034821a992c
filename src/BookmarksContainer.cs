/*
 * Stacks bookmarks vertically. Each bookmark is reparented, its scale is reset, and it is placed
 * index × space world units below the container along its up axis with the container's rotation;
 * for example, index 2 with space 0.1 lands 0.2 units down.
 */
using UnityEngine;

public class BookmarksContainer : MonoBehaviour
{
    public virtual void SetToContainer(Transform bookmark, int index, float space)
    {
        bookmark.SetParent(this.transform);
        bookmark.localScale = Vector3.one;
        var localPosition = this.transform.position - index * space * this.transform.up;
        bookmark.SetPositionAndRotation(localPosition, this.transform.rotation);
    }
}
