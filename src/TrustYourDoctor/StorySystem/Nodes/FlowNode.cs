/*
 * Base of the story flow nodes, with an id, default conditions that pass and a default end result
 * of "Pass". StartProcess activates the node. When that yields a visitor process, it hooks the
 * process's end to the node's flow rule before handing the process to VisitorModule.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.StorySystem.FlowRules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Nodes
{
	[Serializable]
	public abstract class FlowNode : IGetId
	{
		[field: SerializeField, GUIDisable]
		public int Id { get; set; }
		public bool isStoryNode;

		public virtual string CheckEndResult(VisitorProcess argProcess) => "Pass";

		public virtual bool CheckConditions() => true;

		public abstract void ActivateNode(out NodeActivationResult activationResult);

		public void StartProcess()
		{
			ActivateNode(out var result);
			if (result != null)
			{
				result.VisitorProcess.OnEnd += () =>
				{
					// Only nodes that implement IFlowRuleNode and have a rule set consult it,
					// passing the end result string that is read when the process ends.
					if (this is IFlowRuleNode flowRuleNode && flowRuleNode.FlowRule != null)
					{
						flowRuleNode.FlowRule.NextFlowNodeId(CheckEndResult(result.VisitorProcess));
					}
				};

				GameModulesHandler.GameModules.GetModule<VisitorModule>().StartProcess(result.VisitorProcess);
			}
		}

		public class NodeActivationResult
		{
			public readonly VisitorProcess VisitorProcess;

			public NodeActivationResult(VisitorProcess argVisitorProcess)
			{
				VisitorProcess = argVisitorProcess;
			}
		}
	}
}
