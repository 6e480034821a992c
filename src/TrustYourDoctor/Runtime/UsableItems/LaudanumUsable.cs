/*
 * Implements the laudanum item. Using it destroys the item at its point and sends a design
 * analytics event tagged with the current day. SetBlock can turn off interaction. While the
 * component is enabled it stays subscribed to creature activation and deactivation events, and it
 * unsubscribes on disable.
 */
using MiteZa.AnalyticsModule;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UsableItems
{
	public class LaudanumUsable : UsableItem
	{
		
		bool blocked;
		
		/// <summary>
		/// Appending the hash code gives each instance a distinct name.
		/// </summary>
		public override string UniqueName => "Laudanum" + GetHashCode();
		
		private void OnEnable()
		{
			var creaturesEventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().CreaturesEventBus;
			creaturesEventBus.OnCreatureActivated += OnCreatureActivated;
			creaturesEventBus.OnCreatureDectivated += OnCreatureDeactivated;
		}
		
		private void OnCreatureDeactivated(TrustYourDoctor.CreaturesSystem.Creature argCreature)
		{
		}

		private void OnCreatureActivated(TrustYourDoctor.CreaturesSystem.Creature argCreature)
		{
		}

		public void SetBlock(bool block)
		{
			blocked = block;
		}

		private void OnDisable()
		{
			// Unsubscribes only if the event module is still present when the component is
			// disabled.
			if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var module))
			{
				module.CreaturesEventBus.OnCreatureActivated -= OnCreatureActivated;
				module.CreaturesEventBus.OnCreatureDectivated -= OnCreatureDeactivated;
			}
		}
		
		protected override void UseItem()
		{
			base.UseItem();
			
			itemPoint.DestroyItem();
			var globalVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
			var globalModule = GameModulesHandler.GlobalModules.GetModule<AnalyticsGameModule>();
			
			// Records the event as "Day N" / "Use" / "Laudanum" with a value of 1.
			globalModule.CollectEvent(new DesignEvent($"Day {globalVariablesModule.GetCurrentDay()}", "Use", "Laudanum")
				{Value = 1});
			
		}

		public override bool CanInteract()
		{
			// Requires both the base conditions and that no block has been set.
			return base.CanInteract() && blocked == false;
		}
	}
}
