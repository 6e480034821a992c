/*
 * Broadcasts creature events carrying the affected Creature, in two pairs: added and removed, and
 * activated and deactivated (spelled Dectivated). Each raise does nothing when no handler is
 * attached.
 */
using System;
using TrustYourDoctor.CreaturesSystem;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class CreaturesEventBus
	{
		public event Action<Creature> OnCreatureAdded;
		public event Action<Creature> OnCreatureRemoved;
		
		public event Action<Creature> OnCreatureActivated;
		public event Action<Creature> OnCreatureDectivated;

		public void InvokeCreatureAdded(Creature argCreature) => OnCreatureAdded?.Invoke(argCreature);
		public void InvokeCreatureRemoved(Creature argCreature) => OnCreatureRemoved?.Invoke(argCreature);
		
		public void InvokeCreatureActivated(Creature argCreature) => OnCreatureActivated?.Invoke(argCreature);
		public void InvokeCreatureDectivated(Creature argCreature) => OnCreatureDectivated?.Invoke(argCreature);
	}
}
