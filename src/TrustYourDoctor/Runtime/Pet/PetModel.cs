/*
 * Serializable state of one pet, plus events that announce state changes. CallInside, KickOut and
 * Kill return without changing anything while isLocked is set; otherwise they set petState and
 * raise their event. QuickPet only raises OnPetWithShortcut and does not check the lock.
 */
using System;
using PathCreation;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Pet
{
    [Serializable]
    public class PetModel
    {
        /// <summary>
        /// Marked NonSerialized, so the lock is not saved and is false on a freshly loaded model.
        /// </summary>
        [NonSerialized]
        public bool isLocked;
        /// <summary>
        /// Saved state; PetView.Initialize uses it to choose the starting waypoint and visibility.
        /// </summary>
        public PetState petState;
        
        public event Action OnCalledInside, OnKickOut, OnDead, OnPetWithShortcut;

        public void CheckSkin()
        {
            
        }

        public void QuickPet()
        {
            OnPetWithShortcut.Invoke();
        }
        
        public void CallInside()
        {
            if (isLocked) return;
            
            petState = PetState.Inside;
            OnCalledInside?.Invoke();
        }

        public void KickOut()
        {
            if (isLocked) return;
            
            petState = PetState.Outside;
            OnKickOut?.Invoke();
        }

        public void Kill()
        {
            if (isLocked) return;
            
            petState = PetState.Dead;
            OnDead?.Invoke();
        }
    }
}
