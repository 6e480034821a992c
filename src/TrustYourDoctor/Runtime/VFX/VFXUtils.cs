/*
 * Extension methods that run a callback only for one named output event of a VisualEffect.
 * HookupEvent returns a token that removes the filtering handler. HookupOneTimeEvent removes its
 * handler after the first match.
 */
using System;
using UnityEngine;
using UnityEngine.VFX;

namespace TrustYourDoctor.Runtime.VFX
{
    public static class VFXUtils
    {
        public static UnsubscriptionToken HookupEvent(this VisualEffect visualEffect, string eventName, Action<VFXOutputEventArgs> executor) 
        {
            // The name is turned into a property id and compared against each event's nameId.
            int controlID = Shader.PropertyToID(eventName);

            // The router receives every output event of the effect and forwards only matching
            // ones.
            Action<VFXOutputEventArgs> eventRouter = _eventArgs =>
            {
                if (_eventArgs.nameId == controlID)
                    executor.Invoke(_eventArgs);
            };
            
            visualEffect.outputEventReceived += eventRouter;

            // The token captures this exact router instance, so removing it leaves other
            // subscribers in place.
            return new UnsubscriptionToken(() =>
            {
                visualEffect.outputEventReceived -= eventRouter;
            });
        }
        
        public static void HookupOneTimeEvent(this VisualEffect visualEffect, string eventName, Action<VFXOutputEventArgs> executor) 
        {
            int controlID = Shader.PropertyToID(eventName);

            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            Action<VFXOutputEventArgs> eventRouter = null;
            eventRouter = _eventArgs =>
            {
                if (_eventArgs.nameId == controlID)
                {
                    executor.Invoke(_eventArgs);
                    // Removes itself after the first match. With no token returned, it cannot be
                    // cancelled before it fires.
                    visualEffect.outputEventReceived -= eventRouter;
                }
            };
            
            visualEffect.outputEventReceived += eventRouter;
        }
    }
    
    public class UnsubscriptionToken
    {
        private Action unsubAction;

        public UnsubscriptionToken(Action action)
        {
            unsubAction = action;
        }

        /// <summary>
        /// The action is cleared after it runs, so calling Unsubscribe twice has no further effect.
        /// </summary>
        public void Unsubscribe()
        {
            unsubAction?.Invoke();
            unsubAction = null;
        }
    }
}
