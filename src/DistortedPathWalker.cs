/*
 * Moves its object from one point toward another along the straight line between them, pushed
 * sideways each frame by a noisy sine wave, and calls a callback on arrival. InitWalker must run
 * before Update, since Update reads the wave calculator it stores.
 */
using System;
using MiteZa.Extensions;
using UnityEngine;

public class DistortedPathWalker : MonoBehaviour
{
    #region members

    private DistortedSineWave waveCalculator;
    private float moveSpeed;
    private Action onReach;

    private Vector3 a, b;
    private float progress;
    private float inverseOfLength;
    private float length;

    private Vector3 upDirection;

    #endregion


    #region methods

    public void InitWalker(Transform a, Transform b, DistortedSineWave waveCalculator, float moveSpeed, Action onReach)
    {
        this.a = a.position;
        this.b = b.position;
        transform.position = a.position;
        progress = 0f;
        var delta = this.b - this.a;
        // Horizontal perpendicular to the path, from rotating the delta 90 degrees in the XZ
        // plane. For example, a delta of (1,0,0) gives (0,0,1); the wave offset is applied along
        // this direction.
        upDirection = new Vector3(-delta.z, 0f, delta.x).normalized;
        // Progress is measured in world units, so multiplying by the inverse length turns it into
        // the 0..1 Lerp factor.
        inverseOfLength = 1f / (length = delta.magnitude);
        this.waveCalculator = waveCalculator;
        this.moveSpeed = moveSpeed;
        this.onReach = onReach;
        transform.LookAt(b, Vector3.up);
    }

    private void Update()
    {
        float val = waveCalculator.Calculate();
        float delta = moveSpeed * Time.deltaTime;
        progress += delta;
        Vector3 var = Vector3.Lerp(a, b, progress * inverseOfLength) + (upDirection * val);
        transform.LookAt(var, Vector3.up);
        transform.position = var;
        // Nothing here stops Update after arrival, so onReach runs on every frame in which
        // progress is at or past length while the component stays active.
        if (progress >= length) onReach?.Invoke();
    }

    #endregion


}
