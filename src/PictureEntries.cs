/*
 * Asset mapping string keys to sprites, each with an offset and size. TryGetEntry returns the
 * first entry whose key matches exactly, or null when none does.
 */
using System;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "TrustYourDoctor/Data/PictureCollection")]
public class PictureEntries : ScriptableObject
{
    [SerializeField]
    private Entry[] pictures;


    public Entry TryGetEntry(string key) => pictures.FirstOrDefault(p => p.key.Equals(key));


    [Serializable]
    public class Entry
    {
        public string key;
        public Sprite picture;
        public Vector2 offset = Vector2.zero;
        public Vector2 size = Vector2.one;
    }
}
