/*
 * Base for one visitor's stay, tracking where the visitor is and announcing start and end.
 * StartProcess reports the start on the event bus and runs the subclass's E_Tick as a coroutine,
 * keeping its handle in tickCoroutine. EndProcess raises OnEnd and then reports the end on the
 * bus. Every set of ProcessPlaceState raises OnPlaceStateChanged, even when the value is
 * unchanged.
 */
namespace TrustYourDoctor.Core.PatientAcceptance
{
    using System;
    using System.Collections;
    using Character;
    using MiteZa.Core;
    using MiteZa.GameModules;
    using TrustYourDoctor.Runtime.EventsBus;
    using UnityEngine;

    [Serializable]
    public abstract class VisitorProcess
    {
        public event Action OnEnd;
        public event Action<VisitorProcess, ProcessPlaceState> OnPlaceStateChanged;

        [SerializeField]
        ProcessPlaceState processPlaceState;

        public abstract IVisitor Visitor { get; }

        public CharacterView CharacterView { get; set; }

        public Coroutine tickCoroutine;

        public virtual bool CanSignMedicalCard => true;

        public ProcessPlaceState ProcessPlaceState
        {
            get => processPlaceState;
            set
            {
                processPlaceState = value;
                OnPlaceStateChanged?.Invoke(this, processPlaceState);
            }
        }

        public virtual void StartProcess()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out EventGameModule eventGameModule))
            {
                eventGameModule.ProcessGenerationEventBus.InvokeProcessStart(this);
            }
            
            tickCoroutine = GameModuleManager.Instance.StartCoroutine(E_Tick());
        }

        public void EndProcess()
        {
            Debug.Log($"Process end {GetType()}");
            // OnEnd listeners run before the bus's end event, which is where VisitorModule clears
            // the slot holding this process.
            OnEnd?.Invoke();
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventGameModule))
            {
                eventGameModule.ProcessGenerationEventBus.InvokeProcessEnd(this);
            }
        }

        public abstract IEnumerator E_Tick();
    }

    public abstract class VisitorProcess<TVisitor> : VisitorProcess where TVisitor : IVisitor
    {
        [SerializeField]
        protected TVisitor visitor;

        public VisitorProcess(TVisitor visitor)
        {
            this.visitor = visitor;
        }

        /// <summary>
        /// Sealed so every subclass exposes the typed visitor given to the constructor.
        /// </summary>
        public override sealed IVisitor Visitor => visitor;
    }
}
