/*
 * Base for an input mode that InputModule initiates, ticks, suspends and disposes; KeepCached
 * decides whether it stays cached after being replaced.
 */
using MiteZa.GameModules;

namespace TrustYourDoctor.Core.InputSystem
{
	public abstract class InputProfile
	{
		public virtual void Initiate() { }
		public virtual void Tick() { }
		public virtual void Suspend() { }
		public virtual void Dispose() { }
		
		public abstract bool KeepCached { get; }

		protected InputModule GetInputModule()
		{
			return GameModulesHandler.GlobalModules.GetModule<InputModule>();
		}
	}
}
