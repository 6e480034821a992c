/*
 * Reports when a VisitorProcess starts and ends, handing the process to subscribers; raising with
 * none attached does nothing.
 */
using System;

using TrustYourDoctor.Core.PatientAcceptance;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class ProcessGenerationEventBus
	{
		public event Action<VisitorProcess> OnProcessStart;
		public event Action<VisitorProcess> OnProcessEnd;
		
		public void InvokeProcessStart(VisitorProcess argProcess)
		{
			OnProcessStart?.Invoke(argProcess);
		}
		
		public void InvokeProcessEnd(VisitorProcess argProcess)
		{
			OnProcessEnd?.Invoke(argProcess);
		}
	}
}
