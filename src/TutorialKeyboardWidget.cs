/*
 * Shows only the key objects whose KeyCode matches the KeyCode passed as widget context and hides
 * the rest. A context of any other type leaves all key objects as they are.
 */
using System;
using System.Collections.Generic;
using MiteZa.Core.UI;
using UnityEngine;

[Serializable]
public class KeyInfo
{
    public KeyCode keyCode;
    public GameObject keyObject;
}
public class TutorialKeyboardWidget : Widget
{
    [SerializeField] private List<KeyInfo> keyInfos;
    
    private KeyCode _context;
    
    protected override void OnContextSet()
    {
        if (ContextObject is KeyCode keyCode)
        {
            _context = keyCode;
        }
        else
        {
            return;
        }
        ShowKey();
    }
    
    private void ShowKey()
    {
        foreach (var keyInfo in keyInfos)
        {
            // Entries are compared one by one, so every entry with the matching code is shown.
            keyInfo.keyObject.SetActive(keyInfo.keyCode == _context);
        }
    }
}
