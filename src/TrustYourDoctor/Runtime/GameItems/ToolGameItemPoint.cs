/*
 * A game item point that also references a VileObject.
 */
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Runtime.Level.VileEffect;

namespace TrustYourDoctor.Runtime.GameItems
{
	public class ToolGameItemPoint : GameItemPoint
	{
		public VileObject vileObject;
	}
}
