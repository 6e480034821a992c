/*
 * A spawned anomaly view that shows itself with a randomized idle animation speed. When ended, it
 * sets the animator's End flag and is destroyed later through A_End. If it has no animator, it is
 * destroyed at once.
 */
using MiteZa;
using MiteZa.Extensions;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    public class SpineAnomalyView : BasicSpawnedAnomalyView
    {
        [SerializeField] private Animator animator;
        [SerializeField] private string idleSpeedParameter;

        private bool end;

        public override void Begin()
        {
            // An object that is already active is left as is, so calling Begin twice doesn't
            // randomize the speed again.
            if(gameObject.activeSelf)
                return;
            
            gameObject.SetActive(true);
            if (!string.IsNullOrWhiteSpace(idleSpeedParameter) && animator)
            {
                var speed = 1f.RandomAround(0.2f);
                animator.SetFloat(idleSpeedParameter, speed);
            }
        }

        public override void End()
        {
            // !this catches a destroyed object, and end turns repeat calls into no-ops.
            if(!this || end)
                return;

            end = true;
            if (animator)
            {
                animator.SetBool("End", true);
                return;
            }
            
            Destroy(gameObject);
        }

        public void A_End()
        {
            // Ignored until End has run; after that, the object is destroyed following half a
            // second of unscaled time.
            if(!end)
                return;
            
            this.DoAfterUnscaledTime(0.5f, () =>
            {
                Destroy(gameObject);
            });
        }
    }
}
