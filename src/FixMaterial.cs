/*
 * Assigns a serialized material to the object's Renderer once, in Awake or in Start depending on
 * onAwake, and then removes itself.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class FixMaterial : MonoBehaviour
{
    #region members

    [SerializeField]
    private Material mat;

    [SerializeField]
    private bool onAwake;

    #endregion


    #region Unity events

    private void Awake()
    {
        if (onAwake)
            Fix();
    }

    private void Start()
    {
        if (!onAwake)
            Fix();
    }

    #endregion


    #region privates

    private void Fix()
    {
        if (TryGetComponent(out Renderer rend))
            rend.material = mat;

        // The component is destroyed even when no Renderer is found, so it acts at most once.
        Destroy(this);
    }

    #endregion
}
