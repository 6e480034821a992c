/*
 * Scene object for one pet. PetModule instantiates it and calls Initialize, which creates the
 * presenter, hands this view to its path and places the pet according to its saved state. Model
 * events arrive through the presenter as CallInside, KickOut and Dead, each running a coroutine on
 * this object; the move coroutines lock the model while they run, so further requests are ignored.
 * The view also listens for day state changes and asks for a kick-out when all
 * nightStateLeaveConditions hold, and it offers skin switching and a quick-pet reaction.
 */
using System;
using System.Collections;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using PathCreation;
using Spine;
using Spine.Unity;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Skin;
using UnityEngine;
using Object = System.Object;

namespace TrustYourDoctor.Runtime.Pet
{
    public class PetView : MonoBehaviour, ISkinChange
    {
        [SerializeField] 
        private SkeletonMecanim skeletonMecanim;
        [SerializeField]
        private PetAnimations petAnimations;
        [SerializeField] 
        private PettingInteraction pettingInteraction;
         
        private PetPresenter _presenter;

        private PetComePath _petComePath;

        /// <summary>
        /// Kept only so OnDestroy can unsubscribe; it is set in Start, so a view destroyed before
        /// Start skips that step.
        /// </summary>
        private EventGameModule _dayModule;

        /// <summary>
        /// Checked on every day state change; All returns true for an empty list, so with no
        /// conditions every change requests a kick-out.
        /// </summary>
        [HeaderAttribute("Fast Solution")]
        public PolymorphList<ICondition> nightStateLeaveConditions;

        private void Start()
        {
            var dayModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            _dayModule = dayModule;
            dayModule.DayFlowEventsBus.OnDayStateChanged += OnDayStateChanged;
        }

        //Very fast solution due time limits
        private void OnDayStateChanged(DayState argDayState)
        {
            // The new day state itself is not inspected: only the conditions decide, and a locked
            // model ignores the request.
            if (nightStateLeaveConditions.All(x => x.Evaluate()))
            {
                _presenter.KickOut();
            }
        }

        /// <summary>
        /// Must run before any model or day event reaches this view, since the handlers use
        /// _presenter and _petComePath.
        /// </summary>
        public void Initialize(PetModel argPetModel, PetComePath argPetComePath)
        {
            _petComePath = argPetComePath;
            _presenter = new PetPresenter(argPetModel, this);
            _presenter.Initialize();

            EvaluateAndSetSkin();
            
            argPetComePath.SetPet(this);
            // Any state other than the three listed throws ArgumentOutOfRangeException.
            switch (argPetModel.petState)
            {
                case PetState.Outside:
                case PetState.Dead:
                    // Outside and dead pets are warped to point 0 and then destroyed through None
                    // visibility handling.
                    _petComePath.PlacePetAtPoint(0, PetVisibilityState.None);
                    break;
                case PetState.Inside:
                    _petComePath.PlacePetAtPoint(3, PetVisibilityState.Pet);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Unsubscribes from day state changes only if Start ran, and disposes the presenter only
        /// if Initialize ran, hence the null checks.
        /// </summary>
        private void OnDestroy()
        {
            if (_dayModule != null)
            {
                _dayModule.DayFlowEventsBus.OnDayStateChanged -= OnDayStateChanged;
            }
            _presenter?.Dispose();
        }

        public void CallInside()
        {
            StartCoroutine(ECallInside());
        }

        public void KickOut()
        {
            StartCoroutine(EKickOut());
        }

        public void Dead()
        {
            StartCoroutine(EDead());
        }

        private void EvaluateAndSetSkin()
        {
        }

        /// <summary>
        /// Resetting slots to the setup pose refreshes attachments from the new skin, and
        /// Update(0f) applies the change without advancing animation time.
        /// </summary>
        public void SetSkin(string skin)
        {
            skeletonMecanim.Skeleton.SetSkin(skin);
            skeletonMecanim.Skeleton.SetSlotsToSetupPose();
            skeletonMecanim.Update(0f);
        }

        /// <summary>
        /// None destroys the whole GameObject; every other state, Silhouette and BackSilhouette
        /// included, only activates it.
        /// </summary>
        public void SetVisibility(PetVisibilityState argVisibilityState)
        {
            if (argVisibilityState == PetVisibilityState.None)
            {
                Destroy(gameObject);
                return;
            }
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Reaction to OnPetWithShortcut: plays the petting sound and a random idle, which also
        /// restarts the idle wait in PetAnimations.
        /// </summary>
        public void QuickPet()
        {
            pettingInteraction.PlayPettingSound();
            petAnimations.SetRandomAnimation();
        }

        /// <summary>
        /// Re-attaching the view to the path is needed because the path's EKickOut clears its pet
        /// reference.
        /// </summary>
        IEnumerator ECallInside()
        {
            _presenter.SetModelLockMode(true);
            _petComePath.SetPet(this);
            yield return _petComePath.ECome();
            _presenter.SetModelLockMode(false);
        }

        /// <summary>
        /// The path's EKickOut sets None visibility, which destroys this GameObject.
        /// </summary>
        IEnumerator EKickOut()
        {
            _presenter.SetModelLockMode(true);
            _petComePath.SetPet(this);
            yield return _petComePath.EKickOut();
            _presenter.SetModelLockMode(false);
        }

        IEnumerator EDead()
        {
            yield break;
        }
        
        public enum PetVisibilityState
        {
            /// <summary>
            /// pet new none
            /// </summary>
            None,
            /// <summary>
            /// Pet is behind the shutter and only it's Silhouette is visible
            /// </summary>
            Silhouette,
            /// <summary>
            /// Pet is not behind the shutter and it's visible
            /// </summary>
            Pet,
            /// <summary>
            /// Pet is behind the shutter and only it's back is visible
            /// </summary>
            BackSilhouette
        }
    }
}
