/*
 * Moves a pet view between serialized waypoints; SetPet must supply the view first, because every
 * move reads that view's transform. ECome snaps the pet to waypoint 3. EKickOut snaps it to
 * waypoint 0, sets visibility None and drops the reference, so another SetPet is needed before the
 * next move. ESmoothMoveTo interpolates towards a waypoint over stepDuration while tilting the pet
 * slightly about the z axis.
 */
using System.Collections;
using Evdevel.Extensions;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Pet
{
    public class PetComePath : MonoBehaviour
    {
        private PetView _petView;
        /// <summary>
        /// Length in seconds of one smooth step in ESmoothMoveTo.
        /// </summary>
        [SerializeField] 
        private float stepDuration = .3f;
        /// <summary>
        /// Needs at least four entries, since indexes 0 and 3 are used.
        /// </summary>
        [SerializeField]
        private Transform[] wayPoints;
        
        public void SetPet(PetView argPetView) => _petView = argPetView;

        public void PlacePetAtPoint(int argPoint, PetView.PetVisibilityState argVisibility)
        {
            WarpTo(argPoint);
            _petView.SetVisibility(argVisibility);
        }
        
        /// <summary>
        /// Warps in one go and then yields a single frame, so a caller waiting on it as a nested
        /// coroutine resumes on the next frame.
        /// </summary>
        public IEnumerator ECome()
        {
            WarpTo(3);
            yield return null;
        }

        /// <summary>
        /// Clears _petView after setting None visibility, which destroys the view's GameObject.
        /// </summary>
        public IEnumerator EKickOut()
        {
            WarpTo(0);
            _petView.SetVisibility(PetView.PetVisibilityState.None);
            _petView = null;
            yield return null;
        }

        /// <summary>
        /// Copies both the position and the rotation of the waypoint onto the pet.
        /// </summary>
        private void WarpTo(int argPoint)
        {
            var petPivot = _petView.transform;
            petPivot.position = wayPoints[argPoint].position;
            petPivot.rotation = wayPoints[argPoint].rotation;
        }

        IEnumerator ESmoothMoveTo(int argPoint)
        {
            var targetPosition = wayPoints[argPoint].position;
            // The target rotation ignores the waypoint's rotation: even indexes tilt the pet by -5
            // or -4 degrees about z and odd ones by 3 or 4, because Random.Range with ints
            // excludes the upper bound.
            var targetRotation = argPoint % 2 == 0 ? Quaternion.Euler(0f, 0f, Random.Range(-5, -3)) : Quaternion.Euler(0f, 0f, Random.Range(3, 5));
            
            float startTime = Time.time;

            var petPivot = _petView.transform;
            var startPosition = petPivot.position;
            var startRotation = petPivot.rotation;
            while (Time.time < startTime + stepDuration)
            {
                float t = (Time.time - startTime).Normalized(0, stepDuration);  
                
                _petView.transform.position = Vector3.Lerp(startPosition, targetPosition, t);
                _petView.transform.rotation = Quaternion.Lerp(startRotation, targetRotation, t);
                
                yield return null;
            }

            // The final assignment at t = 1 lands the pet exactly on target, because the loop
            // stops at the first frame past stepDuration without applying that frame.
            _petView.transform.position = Vector3.Lerp(startPosition, targetPosition, 1);
            _petView.transform.rotation = Quaternion.Lerp(startRotation, targetRotation, 1);
        }
        
        
    }
}
