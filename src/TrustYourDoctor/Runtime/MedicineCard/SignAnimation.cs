/*
 * Plays the signing sequence once the sign-started event fires and the card is signable. It locks
 * the camera, brings the pencil to the signing pose, then runs the signature mask fill and the
 * pencil wiggle side by side. When both have finished it parks the pencil, flies the card toward
 * the current character while fading it, and raises the sign-finished event. When the card reaches
 * the patient, the mask is emptied for the next card.
 */
using System.Collections;
using MiteZa.GameModules;
using DG.Tweening;
using Evdevel.Extensions;
using TrustYourDoctor.Character;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Level;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.MedicineCard
{
    public class SignAnimation : DoTweenAnimation
    {
        [Header("MedCard References")] [SerializeField]
        private Image signMask;

        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField] private MedicineCardView view;
        [SerializeField] private Transform medCardTransform;

        [Header("Pencil References")]
        [SerializeField]
        private Transform pencil;

        [SerializeField] private Renderer pencilRenderer;

        [Space] [SerializeField] private Transform pencilPlacedTransform;
        [SerializeField] private Transform initialSignTransform;

        [Header("Animation info")] [SerializeField]
        private float signAnimationDuration;

        [SerializeField] private float bringAnimationDuration;

        [SerializeField]
        private float givingDuration;

        private Coroutine _fillSignMaskCoroutine;
        private Coroutine _movePencilCoroutine;

        EventGameModule EventGameModule => GameModulesHandler.GameModules.GetModule<EventGameModule>();

        private void Start()
        {
            EventGameModule.InteractableEventBus.OnMedcardGivenToPatient += HandleSignFinished;
            EventGameModule.InteractableEventBus.OnStartToSign += HandleSignStarted;
        }

        protected void OnDestroy()
        {
            EventGameModule.InteractableEventBus.OnMedcardGivenToPatient -= HandleSignFinished;
            EventGameModule.InteractableEventBus.OnStartToSign -= HandleSignStarted;
        }

        private void HandleSignStarted()
        {
            if (view.isSignable)
            {
                GameModulesHandler.GameModules.GetModule<CameraModule>().isLocked = true;

                // Hands PlayAnimation two callbacks, one clearing isSignable and one raising the
                // medcard-given event.
                PlayAnimation(() => view.isSignable = false, EventGameModule.InteractableEventBus.InvokeMedcardGiven);
            }
        }

        private void HandleSignFinished()
        {
            signMask.fillAmount = 0;
        }

        private IEnumerator E_BringPencil()
        {
            Sequence bringSequence = DOTween.Sequence();
            bringSequence.Append(pencil.DORotate(initialSignTransform.rotation.eulerAngles, bringAnimationDuration));
            bringSequence.Join(pencil.DOMove(initialSignTransform.position, bringAnimationDuration));
            yield return bringSequence.WaitForCompletion();

            yield return new WaitForSeconds(0.5f);
        }

        private IEnumerator E_FillSignMask()
        {
            while (signMask.fillAmount < 1)
            {
                // The fill grows by deltaTime each frame, so the signature takes about one second
                // whatever signAnimationDuration is. Setting the handle to null tells EAnimation
                // that this part is done.
                signMask.fillAmount += Time.deltaTime;
                yield return null;
            }

            _fillSignMaskCoroutine = null;
        }

        private IEnumerator E_MovePencil()
        {
            AudioManager.instance.TransitionManager
                .GetSound(AudioManager.instance.references.penWriting, false, false, false, true)
                .Play(transform.position, false);
            // The target angle is the pencil's current z rotation minus 1.5 degrees. With -1 loops
            // the yoyo repeats every 0.1 s until DOKill stops it.
            float randomAngle = pencil.localRotation.eulerAngles.z - 1.5f;
            pencil.DOLocalRotate(new Vector3(0, -90, randomAngle), 0.1f).SetEase(Ease.InOutSine).SetLoops(-1,
                LoopType.Yoyo);
            var startTime = Time.time;

            while (true)
            {
                float t = (Time.time - startTime).Normalized(0, signAnimationDuration);

                var currentPosition = pencil.position;
                // Moves the pencil along world x at 0.05 units per second, so it crosses the
                // signature line.
                currentPosition = new Vector3(currentPosition.x + Time.deltaTime * 0.05f, currentPosition.y,
                    currentPosition.z);
                pencil.position = currentPosition;

                // The end is checked after the move, so the pencil also moves on the frame where t
                // reaches 1 at the end of signAnimationDuration.
                if (t >= 1)
                {
                    break;
                }

                yield return null;
            }

            pencil.DOKill();
            _movePencilCoroutine = null;
        }

        private IEnumerator E_GiveMedCardToVisitor()
        {
            Sequence moveTransitionSequence = DOTween.Sequence();
            moveTransitionSequence.Append(pencil.DOMove(pencilPlacedTransform.position, signAnimationDuration));
            moveTransitionSequence.Join(pencil.DORotate(pencilPlacedTransform.rotation.eulerAngles,
                signAnimationDuration));

            yield return moveTransitionSequence.WaitForCompletion();

            // The card flies to a point 2.5 units above the current character and 1.6 units toward
            // -z, so a character must still be present here.
            var characterPos = CharacterComePath.Instance.CurrentCharacter.transform.position;
            var brezzlePos = new Vector3(characterPos.x, characterPos.y + 2.5f, characterPos.z - 1.6f);

            // SetRelative adds an 18-degree turn about -x to the card's current rotation.
            medCardTransform.DORotate(Vector3.left * 18f, givingDuration).SetRelative().SetEase(Ease.OutExpo);
            medCardTransform.DOMove(brezzlePos, givingDuration).SetEase(Ease.OutExpo);
            EventGameModule.InteractableEventBus.InvokeSignFinished();

            var t = 0f;
            var delta = 1f / givingDuration;
            // alpha = (5/3)(1 - t) here: about 1.67 at t = 0, 1 at t = 0.4 and 0 at t = 1. The
            // card stays fully opaque for the first 40% and then fades in a straight line over the
            // rest of givingDuration.
            var slope = -5f / 3f;
            var intercept = 1 - slope * .4f;

            while (true)
            {
                canvasGroup.alpha = slope * t + intercept;
                if (t >= 1)
                    break;

                t += delta * Time.deltaTime;
                yield return null;
            }
        }

        protected override IEnumerator EAnimation()
        {
            yield return E_BringPencil();

            _fillSignMaskCoroutine = StartCoroutine(E_FillSignMask());
            _movePencilCoroutine = StartCoroutine(E_MovePencil());

            // Each coroutine sets its own handle to null when it ends, so this waits for whichever
            // of the two finishes last.
            yield return new WaitUntil(() => _fillSignMaskCoroutine == null && _movePencilCoroutine == null);

            yield return E_GiveMedCardToVisitor();
        }
    }
}
