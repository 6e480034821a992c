/*
 * Swaps a character view between its own parts and the parts of an alternate definition prefab.
 * The original definition is read from the view at construction, before any swap. The alternate
 * prefab is instantiated under the view's transform only when it is first needed.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Character
{
    using Object = UnityEngine.Object;

    public class CharacterSwitcher
    {
        private CharacterDefinitionComponent alternatePrefab;
        private CharacterView characterView;
        public CharacterSwitcher(CharacterView characterView, CharacterDefinitionComponent targetPrefab)
        {
            this.alternatePrefab = targetPrefab;
            this.characterView = characterView;
            _originalDefinition = characterView.GetCharacterDefinition();
        }
        
        private CharacterDefinitionComponent _alternate;
        private CharacterDefinition _originalDefinition;

        /// <summary>
        /// Unity's object check also treats a destroyed instance as missing, so a new copy is
        /// instantiated in that case.
        /// </summary>
        private CharacterDefinitionComponent AlternateCharacterDef
        {
            get
            {
                if (!_alternate)
                {
                    return _alternate = Object.Instantiate(alternatePrefab, characterView.transform);
                }

                return _alternate;
            }
        }

        /// <summary>
        /// Uses zero duration, so the view's crossfade completes at once. When the view has been
        /// destroyed nothing happens and onComplete is not called, in either direction.
        /// </summary>
        public void SetCharacterDefAlternate(Action onComplete = null)
        {
            if (characterView)
            {
                characterView.SetCharacterDefinition(AlternateCharacterDef.characterDefinition, 0, onComplete);
            }
        }
        
        /// <summary>
        /// Switching back uses a one-second crossfade.
        /// </summary>
        public void SetCharacterDefOriginal(Action onComplete = null)
        {
            if (!characterView)
            {
                return;
            }
            
            if (_originalDefinition != null)
            {
                characterView.SetCharacterDefinition(_originalDefinition, 1f, onComplete);
            }
            else
            {
                Debug.LogError("Missing character original definition");
                onComplete?.Invoke();
            }
        }
    }
}
