/*
 * Publishes visitor flow events: a visitor arriving or leaving as an IVisitor, door knocks,
 * opening and closing, a visitor dying, and a treatment ending with its TreatmentModel.
 */
using System;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.PatientAcceptance;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class VisitorEventBus
	{
		public event Action<IVisitor> VisitorArrived;
		public event Action<IVisitor> VisitorLeft;
		public event Action OnDoorKnocked;
		public event Action OnDoorOpened;
		public event Action OnDoorClosed;
		/// <summary>
		/// Carries no data, so the event itself does not identify which visitor died.
		/// </summary>
		public event Action OnVisitorDead;
		public event Action<TreatmentModel> OnTreatmentEnd;

		public void InvokeVisitorArrived(IVisitor argVisitor) => VisitorArrived?.Invoke(argVisitor);
		/// <summary>
		/// Raises VisitorLeft.
		/// </summary>
		public void InvokeVisitorLeave(IVisitor argVisitor) => VisitorLeft?.Invoke(argVisitor);
		public void InvokeDoorKnocked() => OnDoorKnocked?.Invoke();
		public void InvokeDoorOpened() => OnDoorOpened?.Invoke();
		public void InvokeDoorClosed() => OnDoorClosed?.Invoke();
		public void InvokeVisitorDead() => OnVisitorDead?.Invoke();
		public void InvokeTreatmentEnd(TreatmentModel argTreatmentModel) => OnTreatmentEnd?.Invoke(argTreatmentModel);
	}
}
