/*
 * Opens an app URL when one is set and starts a timer that opens the browser URL if it runs out.
 * If the application loses focus before then, the timer is stopped and the browser URL is never
 * opened. With no app URL the browser URL opens at once.
 */
using System;
using MiteZa.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class OpenUrlButton : MonoBehaviour
{
    [SerializeField]
    private float timeout = 5f;
    
    [SerializeField, TextArea]
    private string appUrl;
    
    [SerializeField, TextArea]
    private string browserUrl;
    
    private bool awaitsFocusOff;
    private Coroutine timeoutRoutine;
    private void Awake()
    {
        if (!TryGetComponent(out Button button))
        {
            Debug.LogError("Button component not found", gameObject);
            return;
        }

        // Clearing the listeners first leaves TryOpenUrl as the only click handler set up from
        // code.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(TryOpenUrl);
    }
    private void TryOpenUrl()
    {
        if (!string.IsNullOrWhiteSpace(appUrl))
        {
            awaitsFocusOff = true;
            // The timer is started before OpenURL so timeoutRoutine is already set if focus is
            // lost during the call.
            timeoutRoutine = this.DoAfterTime(timeout, OpenUrlDirect);
            OpenUrl(appUrl);
        }
        else
        {
            OpenUrlDirect();
        }
    }
    
    private void OpenUrlDirect()
    {
        Debug.Log("Direct link");
        OpenUrl(browserUrl);
    }
    
    private void OpenUrl(string argUrl)
    {
        try
        {
            Application.OpenURL(argUrl);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // Only the first focus loss after a click stops the fallback; regaining focus does
        // nothing.
        if (awaitsFocusOff && !focus && timeoutRoutine != null)
        {
            awaitsFocusOff = false;
            StopCoroutine(timeoutRoutine);
        }
    }
}
