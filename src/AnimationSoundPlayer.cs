/*
 * Plays an FMOD one-shot at this object's position for the first serialized entry whose key
 * matches the given name, ignoring case. An unknown key plays nothing.
 */
using System.Linq;
using FMODUnity;
using UnityEngine;

public class AnimationSoundPlayer : MonoBehaviour
{
    [SerializeField] AudioData[] audioData;

    [System.Serializable]
    public class AudioData
    {
        public string key;

        public EventReference eventRef;
    }

    public void PlaySoundOneShot(string key)
    {
        var data = audioData.FirstOrDefault(a => a.key.Equals(key, System.StringComparison.OrdinalIgnoreCase));
        if (data == null)
        {
            return;
        }

        AudioManager.instance.PlayOneShot(data.eventRef, transform.position);
    }
}
