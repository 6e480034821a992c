/*
 * Input profile that sets KeepCached to false and otherwise behaves as InputProfile.
 */
using MiteZa.Extensions;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

public class SignatureInputProfile : InputProfile
{
	public override bool KeepCached => false;
}
