/*
 * A generic MonoBehaviour that holds one current state. SetState exits the old state, stores the
 * new one, raises CurrentStateChanged and then enters it. Tick forwards to the current state.
 */
using System;
using UnityEngine;

namespace MiteZa.SimpleStateSystem
{
    public class StateMachine<T> : MonoBehaviour where T : IState
    {
        public event Action<T> CurrentStateChanged;
        public event Action OnStateMachineStart;
        public event Action OnStateMachineEnd;
        
        private T _currentState;
        public T CurrentState => _currentState;

        public void SetState(T argNewState)
        {
            _currentState?.Exit();
            _currentState = argNewState;
            
            // Listeners see the new state before its Enter runs.
            OnStateChanged();
            
            _currentState?.Enter();
        }

        protected virtual void OnStateChanged()
        {
            CurrentStateChanged?.Invoke(_currentState);
        }

        private void Start()
        {
            OnStateMachineStart?.Invoke();
        }

        /// <summary>
        /// Unity does not call Tick as a message, so an owner must call it.
        /// </summary>
        public void Tick()
        {
            this.CurrentState?.Tick();
        }

        private void OnDestroy()
        {
            OnStateMachineEnd?.Invoke();
        }
    }
}
