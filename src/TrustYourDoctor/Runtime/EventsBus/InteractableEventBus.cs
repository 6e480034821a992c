/*
 * Publishes events from the player's interactions with objects: the door, signing and sign
 * definition, handing over the medcard, injecting, splash medicine use, laudanum and the pet. The
 * bus passes events through as they come and enforces no order among them.
 */
using System;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class InteractableEventBus
	{
		public event Action OnInteractedDoor;
		public event Action OnSignDefineStart;
		/// <summary>
		/// Apply and end both carry the sign as a string.
		/// </summary>
		public event Action<string> OnSignDefineApply;
		public event Action<string> OnSignDefineEnd;
		public event Action OnStartToSign;
		public event Action OnFinishSign;
		public event Action OnMedcardGivenToPatient;
		public event Action OnStartToInject;
		public event Action<MedicineComponent> OnStartSplashMedUse;
		public event Action OnDrankLaudanum;
		public event Action OnPetInteracted;

		public void InvokeDoorInteracted() => OnInteractedDoor?.Invoke();
		public void InvokeSignStarted() => OnStartToSign?.Invoke();
		public void InvokeMedcardGiven() => OnMedcardGivenToPatient?.Invoke();
		public void InvokeSignFinished() => OnFinishSign?.Invoke();
		public void InvokeOnStartToInject() => OnStartToInject?.Invoke();
		/// <summary>
		/// Passes the MedicineComponent being used, so handlers know which medicine it is.
		/// </summary>
		public void InvokeOnStartSplashMedUse(MedicineComponent medComp) => OnStartSplashMedUse?.Invoke(medComp);
		public void InvokePetInteracted() => OnPetInteracted?.Invoke();
		public void InvokeDrankLaudanum() => OnDrankLaudanum?.Invoke();
		
		public void InvokeSignDefineStart() => OnSignDefineStart?.Invoke();
		public void InvokeSignDefineApply(string argSign) => OnSignDefineApply?.Invoke(argSign);
		public void InvokeSignDefineEnd(string argSign) => OnSignDefineEnd?.Invoke(argSign);
	}
}
