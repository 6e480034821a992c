/*
 * Walks the current visitor along a fixed set of waypoints and destroys it on the way out.
 * SetCharacter must run first: it stores the character and puts it at waypoint 0, and both
 * animations read that stored reference. Coming in, the character passes waypoints 1 and 2 as a
 * silhouette while the door is switched open and closed, then appears in full for the last step to
 * waypoint 3. Leaving, it walks back through 1 to 0 and is destroyed, and the camera module is
 * unlocked. Each step blends position and a small tilt over stepDuration and ends with a footstep
 * sound.
 */
using System.Collections;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Character;
using TrustYourDoctor.Runtime.Clickable;
using Evdevel.Extensions;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;
using Random = UnityEngine.Random;


namespace TrustYourDoctor.Runtime.Level
{
    public class CharacterComePath : Singleton<CharacterComePath>
    {
        /// <summary>
        /// Length in seconds of each waypoint step; E_Leave also uses it as the length of the
        /// flip-scale tween.
        /// </summary>
        [SerializeField] private float stepDuration = 0.3f;
        private CharacterView currentCharacter;
        
        public InteractableDoor door;
        /// <summary>
        /// Index 0 is both the spawn point and the exit point, and E_Come reaches index 3, so at
        /// least four entries are expected.
        /// </summary>
        public Transform[] wayPoints;

        public CharacterView CurrentCharacter => currentCharacter;

        public void SetCharacter(CharacterView argCharacterView)
        {
            currentCharacter = argCharacterView;
            currentCharacter.transform.position = wayPoints[0].position;
        }

        public void StartComeAnimation()
        {
            StartCoroutine(E_Come());
        }

        private IEnumerator E_Come()
        {
            currentCharacter.IndirectSetVisibility(CharacterView.VisibilityState.Silhouette);

            // SwitchDoorState is called twice per walk, before waypoint 1 and after waypoint 2, so
            // each opening is paired with a closing.
            door.SwitchDoorState();
            yield return new WaitForSeconds(0.6f);

            yield return ESmoothMoveTo(1);

            yield return new WaitForSeconds(0.6f);

            yield return ESmoothMoveTo(2);

            door.SwitchDoorState();
            yield return new WaitForSeconds(0.6f);

            currentCharacter.IndirectSetVisibility(CharacterView.VisibilityState.Character);
            yield return ESmoothMoveTo(3);

            // Clears the tilt left by the last step so the character stands upright at waypoint 3.
            currentCharacter.transform.rotation = Quaternion.Euler(0, 0, 0f);
        }

        public void StartLeaveAnimation()
        {
            StartCoroutine(E_Leave());
        }

        private IEnumerator E_Leave()
        {
            // When a visitor process is inside, its dialogue is hidden and the walk waits half a
            // second before starting.
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess argP))
            {
                argP.Visitor.DialogueModel.Hide();
                yield return new WaitForSeconds(0.5f);
            }
            
            CharacterUtility.SetCharacterBackSilhouette();
            // Multiplies the animator's scale by (-1, 1, 1), so (1, 1, 1) becomes (-1, 1, 1) and
            // the character faces the exit. The tween is not awaited, so it plays during the first
            // step.
            DoCharacterScale(stepDuration, new Vector3(-1f, 1, 1));
            yield return ESmoothMoveTo(1);

            yield return new WaitForSeconds(0.5f);

            door.SwitchDoorState();
            yield return ESmoothMoveTo(0);

            yield return new WaitForSeconds(0.5f);

            door.SwitchDoorState();
            // The character is destroyed, CurrentCharacter becomes null and the camera lock set
            // during signing is released.
            Destroy(CurrentCharacter.gameObject);
            currentCharacter = null;
            GameModulesHandler.GameModules.GetModule<CameraModule>().isLocked = false;
        }

        private IEnumerator ESmoothMoveTo(int argIndex)
        {
            Vector3 targetPosition = wayPoints[argIndex].position;

            // The int overload of Random.Range excludes its upper bound, so even targets tilt -5
            // or -4 degrees and odd targets tilt 3 or 4, making the steps rock from side to side.
            Quaternion targetRotation = argIndex % 2 == 0
                ? Quaternion.Euler(0, 0, Random.Range(-5, -3))
                : Quaternion.Euler(0, 0, Random.Range(3, 5));

            float startTime = Time.time;
            Vector3 startPosition = currentCharacter.transform.position;
            Quaternion startRotation = currentCharacter.transform.rotation;

            while (Time.time < startTime + stepDuration)
            {
                // t is the time since the step began, normalized against stepDuration, and it
                // drives both lerps.
                float t = (Time.time - startTime).Normalized(0, stepDuration);
                currentCharacter.transform.position = Vector3.Lerp(startPosition, targetPosition, t);
                currentCharacter.transform.rotation = Quaternion.Lerp(startRotation, targetRotation, t);
                yield return null;
            }

            AudioManager.instance.PlayOneShot(AudioManager.instance.references.footstep, wayPoints[argIndex].position);

            // The last frame inside the loop can stop short of t = 1, so the final position and
            // rotation are set exactly here, after the footstep.
            currentCharacter.transform.position = Vector3.Lerp(startPosition, targetPosition, 1);
            currentCharacter.transform.rotation = Quaternion.Lerp(startRotation, targetRotation, 1);
        }

        private void DoCharacterScale(float argDuration, Vector3 argScale)
        {
            Transform t = currentCharacter.CharacterAnimator.transform;
            var argTargetScale = t.localScale.Mult(argScale);
            t.DOScale(argTargetScale, argDuration);
        }

        /// <summary>
        /// Scales the animator transform component by component, for example (1, 2, 1) times (-1,
        /// 1, 1) gives (-1, 2, 1), and lerps toward that scale over argDuration. After the loop the
        /// last lerped value stays in place.
        /// </summary>
        private IEnumerator ESetCharacterScale(float argDuration, Vector3 argScale)
        {
            Transform characterTransform = currentCharacter.CharacterAnimator.transform;

            Vector3 targetScale = new Vector3(argScale.x * characterTransform.localScale.x,
                argScale.y * characterTransform.localScale.y, argScale.z * characterTransform.localScale.z);
            float startTime = Time.time;
            Vector3 startScale = characterTransform.localScale;

            while (Time.time < startTime + argDuration)
            {
                float t = (Time.time - startTime).Normalized(0, argDuration);
                characterTransform.localScale = Vector3.Lerp(startScale, targetScale, t);
                yield return null;
            }
        }
    }
}
