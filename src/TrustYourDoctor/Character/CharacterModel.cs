/*
 * Runtime wrapper around one character asset that acts as a visitor. It owns a fresh
 * DialogueModel, reads its identity values straight from the asset, and broadcasts lifecycle
 * changes as events. Arrive, Leave and Death only raise their events, so listeners do all the
 * work. SetVisibilityState stores the new state before notifying, so handlers already see it
 * through VisibilityState.
 */
using System;

using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Symptoms;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.CreaturesSystem;
using MiteZa.Core.Localization;
using UnityEngine;

namespace TrustYourDoctor.Character
{
    public class CharacterModel : IVisitor
    {
        public readonly DialogueModel DialogueModel;
        /// <summary>
        /// Explicit interface member that returns the same DialogueModel instance, so IVisitor
        /// callers and direct callers share one dialogue state.
        /// </summary>
        DialogueModel IVisitor.DialogueModel => DialogueModel;
        public readonly CharacterInfoObject CharacterInfo;

        public event Action OnArrive;
        public event Action OnLeave;
        public event Action OnDeath;
        public event Action<CharacterView.VisibilityState> OnVisibilityStateChanged;
        
        public CharacterView.VisibilityState VisibilityState { get; private set; }

        public bool IsFishman { get; set; }

        public CharacterModel(CharacterInfoObject argCharacterInfo)
        {
            CharacterInfo = argCharacterInfo;
            DialogueModel = new DialogueModel();
        }
        
        public void AddItem(int argItem)
        {
            
        }

        public bool HasItem(int argItem)
        {
            return false;
        }
        
        /// <summary>
        /// Looks up the translation on every read, so the name follows a language change.
        /// </summary>
        public string Name => CharacterInfo.characterName.GetTranslation();
        public int Age => CharacterInfo.characterAge;
        public Gender Gender => CharacterInfo.characterGender;
        public Race Race => CharacterInfo.characterRace;
        public Sprite ProfileImage => CharacterInfo.characterProfilePicture;

        public void Arrive()
        {
            OnArrive?.Invoke();
        }

        public void Leave()
        {
            OnLeave?.Invoke();
        }

        public void Death()
        {
            OnDeath?.Invoke();
        }

        public void SetVisibilityState(CharacterView.VisibilityState argVisibilityState)
        {
            VisibilityState = argVisibilityState;
            // Raised on every call, even when the new state equals the old one.
            OnVisibilityStateChanged?.Invoke(argVisibilityState);
        }
    }
}
