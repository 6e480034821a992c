/*
 * Interactable UI element allowed to interact only when both the linked medicine card view and the
 * base component allow it.
 */
using TrustYourDoctor.Runtime.MedicineCard;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;

public class SignInteraction : InteractableUIComponent
{
	[SerializeField]
	private MedicineCardView medicineCardView;
	
	public override bool CanInteract()
	{
		// If the card refuses, the base check is not run.
		return medicineCardView.CanInteract() && base.CanInteract();
	}
}
