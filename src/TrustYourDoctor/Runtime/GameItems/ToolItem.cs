/*
 * A game item holding a ScriptableObject tool data reference. CanInteract always returns false,
 * and placing or continuing runs the base handling and then Activate.
 */
using UnityEngine;

using TrustYourDoctor.Core.GameItems;

namespace TrustYourDoctor.Runtime.GameItems
{
	public class ToolItem : GameItem
	{
		[SerializeField] private ScriptableObject toolDataReference;

		public ScriptableObject ToolData => toolDataReference;

		public override bool CanInteract()
		{
			return false;
		}

		public override void OnContinue()
		{
			base.OnContinue();
			
			Activate();
		}

		public override void OnPlaced()
		{
			base.OnPlaced();
			
			Activate();
		}

		private void Activate()
		{
		}
	}
}
