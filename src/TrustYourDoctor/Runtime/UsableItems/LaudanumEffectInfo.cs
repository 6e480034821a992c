/*
 * Settings asset for the laudanum effect, loaded by the name in Path from Resources: material,
 * duration in seconds and fade curve.
 */
using UnityEngine;

namespace TrustYourDoctor.Runtime.UsableItems
{
	[CreateAssetMenu(fileName = "New LaudanumEffectInfo", menuName = "TrustYourDoctor/Sanity/Effects/LaudanumEffectInfo")]
	public class LaudanumEffectInfo: ScriptableObject
	{
		public const string Path = "LaudanumEffectInfo";

		public Material effectMaterial;
		public float activeTime;
		public AnimationCurve fadeOutCurve;
	}
}
