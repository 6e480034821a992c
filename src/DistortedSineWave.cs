/*
 * Produces a lateral offset as a sine wave plus Perlin noise, both scaled by amplitude. Randomize
 * returns a varied copy with a random noise row, so several users of copies do not move in step.
 */
using System;
using MiteZa.Extensions;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class DistortedSineWave
{
    public float frequency = 1f, amplitude = 1f;
    public float noiseScale = 1f, noiseStrength = .5f;

    private float noiseOffset;

    public DistortedSineWave Randomize()
    {
        return new()
        {
            frequency = frequency.RandomAround(),
            amplitude = amplitude.RandomAround(),
            noiseScale = noiseScale, noiseStrength = noiseStrength,
            noiseOffset = Random.Range(0f, 1000f)
        };
    }


    public float Calculate() => Calculate(Time.time);

    public float Calculate(float time)
    {
        float wave = Mathf.Sin(time * frequency) * amplitude;
        // Perlin output of roughly 0..1 is recentred to about -1..1. For example, with amplitude 1
        // and noiseStrength 0.5 the noise adds up to about ±0.5.
        float noise = (Mathf.PerlinNoise(time * noiseScale, noiseOffset) - 0.5f) * 2f * noiseStrength * amplitude;
        return wave + noise;
    }
}
