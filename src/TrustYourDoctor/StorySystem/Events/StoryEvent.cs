/*
 * Runs a story event as a subroutine. If all its conditions pass, it starts its visitor process
 * through the visitor module and completes when the process-end event reports that same process;
 * otherwise it completes at once. The coroutine form wraps the callback form and waits on a
 * completion flag.
 */
using System;
using System.Collections;
using System.Linq;
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Subroutines;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.StorySystem.FlowRules;
using UnityEngine;
using VisitorProcess = TrustYourDoctor.Core.PatientAcceptance.VisitorProcess;
using TrustYourDoctor.Character;

namespace TrustYourDoctor.StorySystem.Events
{
    public abstract class StoryEvent : SubroutineBase
    {
        public CharacterInfoObject character;

        public PolymorphList<ICondition> conditions = new PolymorphList<ICondition>();
        public abstract IFlowRule FlowRule { get; }

        public abstract string GetResult(VisitorProcess argProcess);

        public virtual VisitorProcess VisitorProcess => throw new NotImplementedException();

        public override IEnumerator BeginSubroutine(SubroutineContext context = null)
        {
            var compl = false;
            RunSubroutine(() => { compl = true; }, context);
            yield return new WaitUntil(() => compl);
        }
        
        public override void RunSubroutine(Action onComplete, SubroutineContext context = null)
        {
            // An empty condition list passes, so the event runs.
            if(!conditions.All(x => x.Evaluate()))
            {
                onComplete?.Invoke();
                return;
            }
            
            // The property is read once, so the end handler compares against this single instance
            // even if each read builds a new process.
            var process = VisitorProcess;

            var module = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();

            // Declared first and assigned afterwards so the lambda can refer to itself and
            // unsubscribe after the one matching end.
            Action<VisitorProcess> OnProcessEnd = null;
            OnProcessEnd = (argVisitorProcess) =>
            {
                if (process == argVisitorProcess)
                {
                    if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var module))
                    {
                        module.ProcessGenerationEventBus.OnProcessEnd -= OnProcessEnd;
                    }
                    
                    onComplete?.Invoke();
                }
            };
            
            eventModule.ProcessGenerationEventBus.OnProcessEnd += OnProcessEnd;
            
            module.StartProcess(process);
        }
    }
}
