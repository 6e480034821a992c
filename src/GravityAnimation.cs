/*
 * Makes an object float: after a jittered delay it rises by raiseHeight, then bobs up and down,
 * spins about Y and rocks about Z in endless DOTween loops. StopLevitation kills those tweens,
 * eases the object back to the pose saved in Start, then removes this component. Each instance
 * jitters its tuning values once in Start.
 */
using MiteZa.Extensions;
using DG.Tweening;
using UnityEngine;

public class GravityAnimation : MonoBehaviour
{
    public float raiseHeight = 0.13f;
    public float levitationHeight = 0.05f;
    public float levitationDuration = 2f;
    public float rotationDuration = 10f;
    public float tiltAmount = 15f;
    public float tiltDuration = 1.8f;
    public float delay = 2f;
    public float resetDuration = 1f;

    private Vector3 _originalPosition;
    private Quaternion _originalRotation;

    private void Start()
    {
        _originalPosition = transform.position;
        _originalRotation = transform.rotation;

        // Jittering before scheduling makes the randomized delay the one actually used.
        RandomizeValues();

        this.DoAfterTime(delay, StartLevitation);
    }

    private void RandomizeValues()
    {
        // raiseHeight and resetDuration are left as set.
        levitationHeight = levitationHeight.RandomAround(.2f);
        levitationDuration = levitationDuration.RandomAround(.2f);
        rotationDuration = rotationDuration.RandomAround(.3f);
        tiltAmount = tiltAmount.RandomAround(.2f);
        tiltDuration = tiltDuration.RandomAround(.2f);
        delay = delay.RandomAround(.5f);
    }

    private void OnDestroy()
    {
        // Kills tweens targeting the transform so none keep running after this object is gone.
        DOTween.Kill(transform);
    }

    public void StartLevitation()
    {
        transform.DOMoveY(_originalPosition.y+raiseHeight, levitationDuration)
            .SetEase(Ease.InOutSine)
            .OnComplete(AfterLeavitation);
    }

    private void AfterLeavitation()
    {
        // Bobs around the already raised height, yoyo-looping forever.
        transform.DOMoveY(transform.position.y + levitationHeight, levitationDuration)
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo);

        // Blendable rotations add together, so the spin and the tilt below run on the same
        // transform at once.
        transform.DOBlendableRotateBy(new Vector3(0, 360, 0), rotationDuration, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear)
            .SetRelative()
            .SetLoops(-1);

        // The tilt angle is picked once, between -tiltAmount and +tiltAmount.
        transform.DOBlendableRotateBy(new Vector3(0, 0, Random.Range(-tiltAmount, tiltAmount)), tiltDuration)
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo);
    }

    public void StopLevitation()
    {
        // Killing first stops the looping tweens from fighting the reset.
        DOTween.Kill(transform);

        transform.DOMove(_originalPosition, resetDuration)
            .SetEase(Ease.OutQuad);

        // Both reset tweens last resetDuration; only the rotation tween triggers the removal.
        transform.DORotateQuaternion(_originalRotation, resetDuration)
            .SetEase(Ease.OutQuad)
            .OnComplete(Destroy);
    }

    private void Destroy()
    {
        // Destroys this component only, leaving the GameObject in place.
        Destroy(this);
    }
}
