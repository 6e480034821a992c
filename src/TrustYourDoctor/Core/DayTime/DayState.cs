/*
 * Base for each phase of the day. The hooks are empty so subclasses override only what they need,
 * and nextState names the phase that DayStateMachine.NextState moves to.
 */
using System;
using MiteZa.SimpleStateSystem;
using UnityEngine;
namespace TrustYourDoctor.Core.DayTime
{
    [Serializable]
    public abstract class DayState : IState
    {
        public abstract DayState nextState { get; }

        public virtual void Enter()
        {
        }

        public virtual void Tick()
        {
        }

        public virtual void Exit()
        {
        }

        public virtual void DrawGUI()
        {
            
        }
    }
}
