/*
 * Toggles three silhouette objects for a visibility state. Silhouette shows the front silhouette.
 * BackSilhouette shows the back silhouette, or the fish silhouette when asFishman is set.
 * Character and Naked turn all three off, the same as None, which returns early.
 */
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Character
{
    public class Silhouette : MonoBehaviour
    {
        [SerializeField]
        private GameObject silhouette;
        
        [SerializeField]
        private GameObject backSilhouette;
        
        [SerializeField]
        private GameObject fishSilhouette;
        
        public void SetSilhouette(CharacterView.VisibilityState argVisibilityState, bool asFishman)
        {
            if (argVisibilityState == CharacterView.VisibilityState.None)
            {
                silhouette.SetActive(false);
                backSilhouette.SetActive(false);
                fishSilhouette.SetActive(false);
                return;
            }

            silhouette.SetActive(argVisibilityState == CharacterView.VisibilityState.Silhouette);
            backSilhouette.SetActive(argVisibilityState == CharacterView.VisibilityState.BackSilhouette && !asFishman);
            fishSilhouette.SetActive(argVisibilityState == CharacterView.VisibilityState.BackSilhouette && asFishman);
        }
    }
}
