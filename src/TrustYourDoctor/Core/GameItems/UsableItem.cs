/*
 * Makes a placed game item usable. It registers with the UsablesModule on Start and removes itself
 * on destroy, and StartUseItem disables its collider before handing itself to the IUsable Use
 * path. The usage coroutine plays the attached DoTween animation, if there is one, waits for its
 * end callback and then runs the info's use command. CanInteract gates all of this on the info's
 * optional condition.
 */
using System.Collections;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems.UsableItems;
using TrustYourDoctor.Core.Usables;
using UnityEngine;

namespace TrustYourDoctor.Core.GameItems
{
    public class UsableItem : GameItem, IUsable
    {
        private DoTweenAnimation _animation;

        public virtual string UniqueName => gameItemInfo.itemKey;
        
        public IUsableStrategy UsabilityStrategy => null;
        
        public bool CanBeForceStopped => false;
        
        private void Start()
        {
            _animation = GetComponent<DoTweenAnimation>();
            GameModulesHandler.GameModules.GetModule<UsablesModule>().Register(this);
        }

        private void OnDestroy()
        {
            GameModulesHandler.GameModules.GetModule<UsablesModule>().Remove(this);
        }

        public void StartUseItem()
        {
            if (TryGetComponent(out Collider collider))
            {
                // With the collider off, the item stops receiving clicks once use has started.
                collider.enabled = false;
            }

            (this as IUsable).Use();
        }

        protected virtual void UseItem()
        {
            if (gameItemInfo is UsableItemInfo info)
            {
                info.useItemCommand?.Execute(null);
            }
        }

        public override bool CanInteract()
        {
            // False for infos that aren't UsableItemInfo; a missing condition counts as satisfied.
            return gameItemInfo is UsableItemInfo info && (info.useItemCondition == null || info.useItemCondition.Evaluate());
        }
        
        public IEnumerator E_UsageLoop()
        {
            if (_animation)
            {
                bool animEnd = false;
                
                void OnAnimationEnd()
                {
                    animEnd = true;
                }
                
                _animation.PlayAnimation(animationEnded: OnAnimationEnd);

                // The command runs only after the animation-ended callback sets the flag.
                yield return new WaitUntil(() => animEnd);
                UseItem();
            }
            else
            {
                // Without an animation the command runs at once, and the coroutine ends after a
                // single frame yield.
                UseItem();
                yield return null;
            }
        }

        public void OnForceStopped()
        {
            
        }
    }
}
