/*
 * Camera focus point whose unfocus step also hides the toolbox tools and dresses the character
 * again.
 */
using TrustYourDoctor.Runtime.InterationSystem;
using UnityEngine;

public class CharacterFocusPoint : CameraFocusPoint
{
	public override void OnUnfocus()
	{
		base.OnUnfocus();
		
		ToolBox.HideAllTools();
		CharacterUtility.SetCharacterClothed();
	}

	public override void OnFocus()
	{
		base.OnFocus();
	}
}
