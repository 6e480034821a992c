/*
 * Plays a scripted use of a medicine bottle. The camera is focused and locked, the bottle moves in
 * front of it, the cap jumps off, and the bottle tilts. A splash effect spawns, UseMedicineAction
 * fires, and the bottle is thrown away before the camera is unlocked. Start captures the cap's
 * local pose and the bottle's world pose once. Each later OnEnable restores them so the sequence
 * can play again.
 */
using System.Collections;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.Usables;
using MiteZa.Extensions;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TrustYourDoctor.Gadgets
{
    [SelectionBase]
    public class ThrowMedicineAnimation : DoTweenAnimation
    {
        /// <summary>
        /// Runtime-only captures, filled by SetupPosition and not saved with the component.
        /// </summary>
        [System.NonSerialized]private Vector3 capDefaultPosition;
        [System.NonSerialized]private Vector3 capDefaultRotation;
        
        [System.NonSerialized]private Vector3 selfDefaultPosition;
        [System.NonSerialized]private Vector3 selfDefaultRotation;
        
        [SerializeField] Transform capTransform;
        [SerializeField] Transform particlePoint;
        [SerializeField] SplashMedicineVfx vfxPrefab;

        public System.Action UseMedicineAction;

        [System.NonSerialized] bool positionSetup;

        void OnEnable()
        {
            // Until Start has captured the poses there is nothing to restore, so the first enable
            // leaves everything as placed.
            if (!positionSetup)
                return;
            capTransform.localPosition = capDefaultPosition;
            capTransform.localRotation = Quaternion.Euler(capDefaultRotation);
            capTransform.gameObject.SetActive(true);
            transform.SetPositionAndRotation(selfDefaultPosition, Quaternion.Euler(selfDefaultRotation));
        }

        void Start()
        {
            if (!positionSetup)
                SetupPosition();
        }

        void SetupPosition()
        {
            positionSetup = true;
            capDefaultPosition = capTransform.localPosition;
            capDefaultRotation = capTransform.localRotation.eulerAngles;
            // Makes the cap visible even if it was inactive when the pose was captured.
            capTransform.gameObject.SetActive(true);
            selfDefaultPosition = transform.position;
            selfDefaultRotation = transform.rotation.eulerAngles;
        }

        protected override IEnumerator EAnimation()
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default, null);
            cameraModule.isLocked = true;

            // The camera transform is read only after this delay, so the targets below use its
            // pose at that moment.
            yield return new WaitForSeconds(0.2f);

            // Targets are computed from the camera's pose at each step. Camera motion during a
            // tween is not followed.
            var cameraTransform = cameraModule.Camera.transform;
            var sequence = DOTween.Sequence();
            sequence.Append(
                transform.DOMove(
                    cameraTransform.position + cameraTransform.forward * 0.5f
                    + cameraTransform.up * -0.2f, 0.2f));


            yield return sequence.WaitForCompletion();

            yield return new WaitForSeconds(0.3f);

            sequence = DOTween.Sequence();
            // The cap jumps to half a unit below and half a unit left of the bottle in world axes.
            // It makes one 0.5-high jump over one second while spinning 180 degrees about z.
            sequence.Append(
                capTransform.DOJump(
                    transform.position + Vector3.down * 0.5f + Vector3.left * 0.5f,
                    0.5f, 1, 1f));
            sequence.Join(
                capTransform.DOLocalRotate(new Vector3(0f, 0f, 180f), 1f));
            AudioManager.instance.PlayOneShot(AudioManager.instance.references.bottleOpen, transform.position);

            yield return sequence.WaitForCompletion();
            // Hidden after the jump. OnEnable shows it again for the next run.
            capTransform.gameObject.SetActive(false);

            sequence = DOTween.Sequence();
            // This sequence is not awaited. The fixed 0.3 s wait means the splash spawns while the
            // 0.5 s move is still running.
            sequence
                .Append(
                    transform.DOMove(
                        cameraTransform.position + cameraTransform.forward * 1
                        + cameraTransform.up * -0.1f, 0.5f).SetEase(Ease.InOutBack));
            sequence.Join(
                transform.DOLocalRotate(new Vector3(45, 0, 0), 0.4f));

            yield return new WaitForSeconds(0.3f);


            // Spawned at the prefab's own position and rotation, with no parent.
            Instantiate(vfxPrefab);


            yield return new WaitForSeconds(1);
            // Fires one second after the splash appears, and 1.5 s before the bottle is thrown
            // away.
            UseMedicineAction?.Invoke();

            yield return new WaitForSeconds(1.5f);
            sequence = DOTween.Sequence();
            // Jumps to world point (1, 0, 0) whatever the camera pose, while turning to a random
            // rotation over one second.
            sequence
                .Append(
                    transform.DOJump(
                        Vector3.zero + Vector3.right, 2f, 1,1f).SetEase(Ease.Linear));
            sequence.Join(
                transform.DORotate(
                    new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360)), 1f));

            yield return sequence.WaitForCompletion();


            // The camera is unlocked and the break sound played only after the throw has finished.
            cameraModule.isLocked = false;
            AudioManager.instance.PlayOneShot(AudioManager.instance.references.laudanumBreak, transform.position);
        }
    }
}
