/*
 * Base for components that show one dialogue viewport of a character. Initialize can spawn a view
 * from a prefab, binds the character model, and sends button register and unregister requests
 * whose viewport matches this presenter to an interactable view. Dispose, which OnDestroy also
 * runs, undoes the subscriptions only once.
 */
using System;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.Core.NewDialogueSystem
{
    public abstract class DialoguePresenter : MonoBehaviour
    {
        [SerializeField]
        private Transform spawnTransform;
        [SerializeField]
        private GameObject dialoguePrefab;

        protected CharacterModel characterModel;
        protected IDialogueView dialogueView;
        private bool disposed;

        public virtual string Viewport => dialogueView.ViewportKey;
        public IDialogueView View => dialogueView;
        
        private void OnDestroy()
        {
            Dispose();
        }

        public virtual void Initialize(CharacterPresenter characterPresenter, CharacterModel cm)
        {
            // With no prefab, dialogueView stays null for a subclass to fill. With a prefab whose
            // instance lacks an IDialogueView component, initialization throws.
            if (dialoguePrefab
                && !Instantiate(dialoguePrefab, spawnTransform).TryGetComponent(out dialogueView))
                throw new Exception();
            characterModel = cm;

            characterModel.DialogueModel.OnButtonRegistered += OnButtonRegistered;
            characterModel.DialogueModel.OnButtonUnregistered += OnButtonUnregister;

        }

        private void OnButtonUnregister(ButtonUnregisterContext context)
        {
            if (!IsEntryForThisViewport(context.viewport))
                return;
            
            if (View is IInteractableDialogueView view)
            {
                view.UnregisterButtonClick(context.key);
            }
            
        }

        private void OnButtonRegistered(ButtonRequestContext context)
        {
            if (!IsEntryForThisViewport(context.viewport))
                return;
            
            // A view without buttons still completes the request at once, so whoever waits on
            // onComplete is not left pending.
            if (View is not IInteractableDialogueView view)
            {
                context.onComplete?.Invoke();
                return;
            }

            view.RegisterButtonClick(context.request, context.onComplete);
        }

        public virtual void Dispose()
        {
            // The flag makes repeated calls, such as Dispose followed by OnDestroy, unsubscribe
            // only once.
            if (disposed)
                return;
            disposed = true;
            // Null when the base Initialize never ran, as when a subclass returns before calling
            // it.
            if (characterModel != null)
            {
                characterModel.DialogueModel.OnButtonRegistered -= OnButtonRegistered;
                characterModel.DialogueModel.OnButtonUnregistered -= OnButtonUnregister;
            }
        }

        public virtual void HideDialogue()
        {
            dialogueView.HideDialogue();
        }

        public virtual void ShowDialogue()
        {
            dialogueView.ShowDialogue();
        }

        protected virtual bool IsEntryForThisViewport(string viewport)
        {
            // Case-insensitive match; a presenter keyed main also takes entries whose viewport is
            // null, empty or blank. Example: main accepts MAIN and null, while treatment accepts
            // only treatment.
            return Viewport.Equals(viewport, StringComparison.OrdinalIgnoreCase) || (Viewport == "main" && string.IsNullOrWhiteSpace(viewport));
        }
    }
}
