/*
 * Groups child FeedbackStars into one rating row. Hovering lights every star up to the hovered
 * one, leaving restores the row to the last clicked selection, and clicking stores that index.
 */
using UnityEngine;

namespace TrustYourDoctor.GamesummitDemo
{
    public class StartContainer : MonoBehaviour
    {
        public FeedbackStar[] stars;
        
        private int selectedIndex;
        
        /// <summary>
        /// Turns the zero-based index into a count. For example, clicking the third star sets
        /// selectedIndex to 2, so Stars is 3. With no click it stays 0, so Stars reads 1.
        /// </summary>
        public int Stars => selectedIndex + 1;
        
        private void Start()
        {
            // Replaces any inspector-assigned array with the stars found at Start, in hierarchy
            // order. This matches the reported sibling indices only when the stars are this
            // object's direct, ordered children.
            stars = GetComponentsInChildren<FeedbackStar>();
            
            foreach (var feedbackStar in stars)
            {
                feedbackStar.OnEnter += OnStarEnter;
                feedbackStar.OnExit += OnStarExit;
                feedbackStar.OnClick += OnStarClick;
            }
            
            // Draws the starting state. With selectedIndex 0, only the first star shows active.
            OnStarEnter(selectedIndex);
        }

        private void OnStarExit(int argIndex)
        {
            for (var i = 0; i < stars.Length; i++)
            {
                stars[i].SetState(i <= selectedIndex);
            }
        }

        private void OnStarEnter(int argIndex)
        {
            for (var i = 0; i < stars.Length; i++)
            {
                stars[i].SetState(i <= argIndex);
            }
        }

        private void OnStarClick(int argIndex)
        {
            selectedIndex = argIndex;
        }

    }
}
