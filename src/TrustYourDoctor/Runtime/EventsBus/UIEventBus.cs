/*
 * Signals entering and leaving pause so other systems can respond; each raise does nothing when no
 * handler is attached.
 */
using System;

namespace TrustYourDoctor.Runtime.EventsBus
{
    public class UIEventBus
    {
        public event Action OnPauseEntered;
        public event Action OnPauseExited;

        public void InvokePauseEntered()
        {
            OnPauseEntered?.Invoke();
        }

        public void InvokePauseExited()
        {
            OnPauseExited?.Invoke();
        }
    }
}
