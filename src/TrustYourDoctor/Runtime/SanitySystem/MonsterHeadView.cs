/*
 * An animated anomaly view that hides by making the target's sprite transparent instead of
 * deactivating it, passing an alpha of 255 or 0 to SetAlpha.
 */
using MiteZa.Extensions;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    public class MonsterHeadView : AnimatedAnomalyView
    {
        public override void SetVisible(bool visible)
        {
            SpriteRenderer spriteRenderer = Target.GetComponent<SpriteRenderer>();
            spriteRenderer.color = spriteRenderer.color.SetAlpha(visible ? 255 : 0);
        }
    }
}
