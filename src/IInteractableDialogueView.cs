/*
 * Registers a localized button with an end callback, and unregisters a button by string key.
 */
using System;
using MiteZa.Core.Localization;

public interface IInteractableDialogueView
{
    void RegisterButtonClick(LocalizedField request, Action onEnd);
    void UnregisterButtonClick(string buttonKey);
}
