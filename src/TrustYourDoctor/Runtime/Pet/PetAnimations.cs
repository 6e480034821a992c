/*
 * Plays idle animations on the pet's Animator at random intervals of 10 to 19 whole seconds,
 * freezing the countdown while the petting flag is set. Names are drawn without replacement from a
 * working list that is refilled from the serialized array when empty, so each name plays once per
 * cycle.
 */
using System.Collections.Generic;
using MiteZa.Extensions;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Pet
{
    public class PetAnimations : MonoBehaviour
    {
        [SerializeField] 
        private string[] animations;
        [SerializeField] 
        private Animator animator;
        
        private List<string> _animationsList;

        private float _timer;
    
        // Start is called before the first frame update
        void Start()
        {
            // Int overload of Random.Range, so the first idle wait is 10 to 19 whole seconds.
            _timer = Random.Range(10, 20);
        }

        // Update is called once per frame
        void Update()
        {
            // While petting, the timer is frozen rather than reset.
            if (animator.GetBool(PettingInteraction.IsPetting)) return;
            
            _timer -= Time.deltaTime;
            if (_timer > 0) return;
            
            SetRandomAnimation();
        }

        /// <summary>
        /// Also called by PetView.QuickPet; each call restarts the wait.
        /// </summary>
        public void SetRandomAnimation()
        {
            // Refills on first use and after every name has been played; a name can repeat across
            // the refill boundary.
            if (_animationsList.IsNullOrEmpty())
            {
                _animationsList = new List<string>(animations);
            }
            string animationToPlay = _animationsList[Random.Range(0, _animationsList.Count)];
            animator.Play(animationToPlay);
            _animationsList.Remove(animationToPlay);
            _timer = Random.Range(10, 20);
        }
    }
}
