/*
 * Reads the saved skipTutorials setting from PlayerSaveModule. It passes when that setting is on,
 * or when it is off if invert is set.
 */
using System;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.Gravedigger;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
	[Serializable]
	public class SkipAllTutorialsCondition : ICondition
	{
		[SerializeField] private bool invert;
		
		public bool Evaluate()
		{
			return invert != SaveUtils.SaveData.GetModule<PlayerSaveModule>().skipTutorials;
		}
	}
}
