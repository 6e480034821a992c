/*
 * Coroutine yield instruction that runs a sequence of yieldables one after another on a host
 * MonoBehaviour and ends early if a reactive bool flag moves away from the value it had at
 * construction. AwaitingStatus reports waiting, finished or interrupted, and keepWaiting holds the
 * caller's coroutine until the status leaves Waiting.
 */
using System.Collections;
using TrustYourDoctor.Core.Settings;
using UnityEngine;

namespace TrustYourDoctor.Core.Utilities
{
    public class InterruptableAwaiter : CustomYieldInstruction
    {
        public enum Status : byte
        {
            Waiting = 0,
            Finished = 1,
            Interrupted = 2,
        }

        private Status status;
        private bool flagInitialValue;
        private Coroutine internalRoutine;
        private ReactiveField<bool> cancellationSource;
        private MonoBehaviour wrapper;

        public Status AwaitingStatus => status;

        public override bool keepWaiting => status == Status.Waiting;

        public InterruptableAwaiter(MonoBehaviour wrapperCoroutineManager, ReactiveField<bool> cancellationFlag, params object[] awaiters)
        {
            status = Status.Waiting;
            // Only a change away from this captured value interrupts; setting the same value again
            // is ignored.
            flagInitialValue = (bool)cancellationFlag;
            cancellationSource = cancellationFlag;
            cancellationFlag.onValueChanged += OnFlagValueSet;
            wrapper = wrapperCoroutineManager;
            // StartCoroutine runs the routine up to its first yield at once, so with no awaiters
            // the status is already Finished when the constructor returns.
            internalRoutine = wrapperCoroutineManager.StartCoroutine(E_InternalRoutine(awaiters));
        }

        private void OnFlagValueSet(bool newFlagValue)
        {
            if (status != Status.Waiting || newFlagValue == flagInitialValue)
            {
                return;
            }
            wrapper.StopCoroutine(internalRoutine);
            Finish(Status.Interrupted);
        }

        private void Finish(Status status)
        {
            this.status = status;
            internalRoutine = null;
            // Unsubscribing here keeps later flag changes from touching a finished awaiter.
            cancellationSource.onValueChanged -= OnFlagValueSet;
        }

        private IEnumerator E_InternalRoutine(object[] awaiters)
        {
            foreach (var awaiter in awaiters)
            {
                yield return awaiter;
            }
            Finish(Status.Finished);
        }
    }
}
