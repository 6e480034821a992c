/*
 * Fits the main-menu background to the screen width once at start. It gets the visible world width
 * from the orthographic size and the viewport aspect, and pins this object to the camera's left
 * edge one unit forward. The tree moves right by the extra half-width beyond the default canvas
 * aspect, capped at treeLimit. The background is enlarged uniformly when the view is wider than
 * defaultWorldSize.x.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;

public class MainMenuBGScaler : MonoBehaviour
{
    [SerializeField] private Camera cam;
    [SerializeField] private Transform tree;
    [SerializeField] private Vector2 defaultWorldSize;
    [SerializeField] private Vector2 defaultCanvasSize = new Vector2(1920, 1080);
    [SerializeField] private float treeLimit = 28.2f;
    
    void Start()
    {
        Vector2 viewportSize = GameModulesHandler.GlobalModules.GetModule<UIModule>().ViewportSizeDelta;

        // Example: orthographicSize 5 and viewport 2400×1080 give 10 × 2400 / 1080 ≈ 22.2 world
        // units.
        float currentWorldHorisontalSize = cam.orthographicSize * 2 * viewportSize.x / viewportSize.y;
        
        transform.position = cam.transform.position + 0.5f * currentWorldHorisontalSize * Vector3.left + Vector3.forward;
        
        // With the default 1920×1080 canvas the reference half-width is 5 × 1920 / 1080 ≈ 8.9. A
        // half-width of 11.1 moves the tree right by about 2.2.
        float targetTreePos = tree.localPosition.x + (currentWorldHorisontalSize * 0.5f - cam.orthographicSize * defaultCanvasSize.x / defaultCanvasSize.y);
        if (targetTreePos > treeLimit)
        {
            targetTreePos = treeLimit;
        }
        tree.localPosition = new Vector3(targetTreePos, tree.localPosition.y);

        // Scaling only grows; views narrower than defaultWorldSize.x keep the current scale.
        if (currentWorldHorisontalSize > defaultWorldSize.x)
        {
            float newScale = transform.localScale.x * currentWorldHorisontalSize / defaultWorldSize.x;
            // The x scale is applied to all three axes.
            transform.localScale = Vector3.one * newScale;
        }
    }
}
