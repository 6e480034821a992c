/*
 * Base for usables aimed at a body part of type TBodyPart. A drop on a matching target records
 * that target and uses the item if the subclass allows it. Mouse-down and interaction are gated by
 * the same IsAllowed check.
 */
using MiteZa.TrustYourDoctor.Core.Usables;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Usables;

namespace TrustYourDoctor.Runtime.Usables
{
	public abstract class BodypartTargetedUsable<TBodyPart> : UsableObject where TBodyPart : DropTarget
	{
		[System.NonSerialized]
		protected TBodyPart targetedBodyPart;
		
		protected abstract bool IsAllowed();
		
		/// <summary>
		/// Builds a new strategy on each access.
		/// </summary>
		public override IUsableStrategy UsabilityStrategy => new WorkTimeStrategy();

		public override bool CanBeForceStopped => false;

		public override void OnDrop(DropTarget target)
		{
			if (target is TBodyPart bodyPart)
			{
				// The target is stored before IsAllowed runs so the check can inspect it, and it
				// stays stored even when use is refused.
				targetedBodyPart = bodyPart;

				if (IsAllowed())
				{
					((IUsable)this).Use();
				}
			}
		}
		
		public override void MouseDown()
		{
			if (IsAllowed())
			{
				base.MouseDown();
			}
		}

		public override bool CanInteract() => IsAllowed();
	}
}
