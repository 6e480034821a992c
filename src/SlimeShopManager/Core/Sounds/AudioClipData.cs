/*
 * Serializable settings for one audio clip, found by Key: a 0 to 1 volume multiplier (default
 * 0.5), and a duration and curve for fading in and for fading out.
 */
using UnityEngine;

namespace SlimeShopManager.Core.Sounds
{
    [System.Serializable]
    public class AudioClipData : IGetKey<string>
    {
        [field: SerializeField] public string Key { get; set; }

        public AudioClip audioClip;

        [Range(0f, 1f)]
        public float volumeMultiplier = 0.5f;

        [Header("Fading in")]
        public float inDuration;
        public AnimationCurve inCurve;

        [Header("Fading out")]
        public float outDuration;
        public AnimationCurve outCurve;
    }
}
