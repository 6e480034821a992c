/*
 * True while the laudanum effect is active, or while it is not active when invert is set. A
 * missing SanityModule counts as not active.
 */
using System;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
	[Serializable]
	public class IsLaudanumEffectCondition : SanityConditions
	{
		[SerializeField] private bool invert;

		public override bool Evaluate()
		{
			return invert != (GameModulesHandler.GameModules.TryGetModule<SanityModule>(out var module) && module.IsLaudanumEffectActive);
		}
	}
}
