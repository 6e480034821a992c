/*
 * Pairs a flow node with a pick percentage that defaults to 100.
 */
using System;
using TrustYourDoctor.StorySystem.Nodes;
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
	[Serializable]
	public class StoryNodeInfo
	{
		public FlowNode CurrentNode;
		public float pickPercentage = 100.0f;

		public StoryNodeInfo(FlowNode argCurrentNode)
		{
			CurrentNode = argCurrentNode;
		}
	}
}
