/*
 * Links one PetModel to one PetView: Initialize attaches handlers that turn model events into view
 * calls, and Dispose detaches the same four. The view reaches the model only through this
 * presenter, to request a kick-out or to lock the model while a move runs.
 */
using System;

namespace TrustYourDoctor.Runtime.Pet
{
    public class PetPresenter : IDisposable
    {
        private readonly PetModel _model;
        private readonly PetView _petView;

        public PetPresenter(PetModel argPetModel, PetView argPetView)
        {
            _model = argPetModel;
            _petView = argPetView;
        }

        /// <summary>
        /// Call once; a second call would attach each handler twice, and the view would react twice
        /// to each event.
        /// </summary>
        public void Initialize()
        {
            _model.OnCalledInside += OnCalledInside;
            _model.OnKickOut += OnKickOut;
            _model.OnDead += OnDead;
            _model.OnPetWithShortcut += PetWithShortcut;
        }

        private void PetWithShortcut()
        {
            _petView.QuickPet();
        }

        public void Dispose()
        {
            _model.OnCalledInside -= OnCalledInside;
            _model.OnKickOut -= OnKickOut;
            _model.OnDead -= OnDead;
            _model.OnPetWithShortcut -= PetWithShortcut;
        }

        /// <summary>
        /// While locked, calls to CallInside, KickOut and Kill on the model are ignored.
        /// </summary>
        public void SetModelLockMode(bool argIsLocked)
        {
            _model.isLocked = argIsLocked;
        }
        
        private void OnCalledInside()
        {
            _petView.CallInside();
        }

        private void OnKickOut()
        {
            _petView.KickOut();
        }

        private void OnDead()
        {
            _petView.Dead();
        }

        /// <summary>
        /// Goes through the model, so its lock check applies before the view reacts.
        /// </summary>
        public void KickOut()
        {
            _model.KickOut();
        }
    }
}
