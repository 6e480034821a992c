/*
 * Makes objects persistent across scene loads and records each one in a static list, so
 * ClearObjects can destroy all of them at once.
 */
using System.Collections.Generic;
using UnityEngine;

    
public class DontDestroy : MonoBehaviour
{
    private static readonly List<DontDestroy> dontDestroys = new List<DontDestroy>();
    private void Awake()
    {

        // DontDestroyOnLoad applies only to root objects, so a parented object is moved to the
        // scene root first.
        if (transform.parent)
        {
            transform.SetParent(null);
            Debug.LogWarning($"Parent for {name} is set to null");
        }
        
        dontDestroys.Add(this);
        DontDestroyOnLoad(gameObject);
    }

    public static void ClearObjects()
    {
        int count = dontDestroys.Count;
        for (int i = 0; i < count; i++)
        {
            Destroy(dontDestroys[i].gameObject);
        }
        
        // The registry is emptied so destroyed objects are not kept in the list.
        dontDestroys.Clear();
    }

}
