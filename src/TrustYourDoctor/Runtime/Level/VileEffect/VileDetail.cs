/*
 * A detail object driven by two tween animations. Showing activates the object before playing the
 * show animation. Hiding passes a callback to the hide animation that deactivates the object.
 */
using UnityEngine;

namespace TrustYourDoctor.Runtime.Level.VileEffect
{
    public class VileDetail : MonoBehaviour
    {
        [SerializeField] private DoTweenAnimation showAnimation, hideAnimation;
        
        public void ShowDetail()
        {
            gameObject.SetActive(true);
            showAnimation.PlayAnimation(null, null);
        }

        public void HideDetail()
        {
            hideAnimation.PlayAnimation(null, () => gameObject.SetActive(false));
        }
    }
}
