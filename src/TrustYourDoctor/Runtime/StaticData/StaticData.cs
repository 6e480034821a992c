/*
 * Holds shared data assets: a float parameter table, and a static class that loads symptoms, game
 * items, parameters, dialogue templates and picture entries from Resources. Each of the lazily
 * loaded members loads on first access and caches the result in a static field. Later reads return
 * the cached object without loading again.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.Assets;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.StaticData
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/GameParameters", fileName = "GameParameters")]
    public class GameParameters : ScriptableObject
    {
        [SerializeField] private List<Parameter<float>> parameters = new List<Parameter<float>>();

        public float GetFloat(string argKey)
        {
            // First throws if no entry has the key; with duplicate keys, the earliest entry in the
            // list wins.
            return parameters.First(x => x.key == argKey).value;
        }
    }

    [System.Serializable]
    public class Parameter<T>
    {
        public string key;
        public T value;
    }

    public static class StaticData
    {
        /// <summary>
        /// This is built with the path Dialogue/View as soon as StaticData is first touched, unlike
        /// the lazily loaded members below.
        /// </summary>
        private static ResourceDatabase<GameObject> dialogueViewPrefabs = new ResourceDatabase<GameObject>("Dialogue/View");
        public static ResourceDatabase<GameObject> DialogueViewPrefabs => dialogueViewPrefabs;
        
        private static Symptom[] _symptomsDatabase;
        public static Symptom[] symptomsDatabase
        {
            get
            {
                // An empty array from LoadAll is cached too, so the folder is scanned only once;
                // only a null field triggers a load.
                if (_symptomsDatabase != null)
                    return _symptomsDatabase;

                _symptomsDatabase = Resources.LoadAll<Symptom>("Illnesses/Symptoms");
                return _symptomsDatabase;
            }
        }

        private static GameItemInfo[] _gameItems;
        public static GameItemInfo[] gameItems
        {
            get
            {
                if (_gameItems != null)
                    return _gameItems;

                _gameItems = Resources.LoadAll<GameItemInfo>("GameItems");
                return _gameItems;
            }
        }

        private static GameParameters _gameParameters;
        public static GameParameters gameParameters
        {
            get
            {
                // is not null tests the reference itself rather than Unity's overloaded equality.
                // A failed Load leaves the field null, so the next read tries again.
                if (_gameParameters is not null)
                    return _gameParameters;

                _gameParameters = Resources.Load<GameParameters>("GameParameters");
                return _gameParameters;
            }
        }

        private static GenericDialogueEntryDatabase _dialogueTemplates;
        public static GenericDialogueEntryDatabase dialogueTemplates
        {
            get
            {
                if (_dialogueTemplates is not null)
                    return _dialogueTemplates;

                _dialogueTemplates = Resources.Load<GenericDialogueEntryDatabase>("Dialogue/GenericEntries");
                return _dialogueTemplates;
            }
        }

        private static PictureEntries _pictureEntries;
        public static PictureEntries pictureEntries
        {
            get
            {
                if (_pictureEntries is not null)
                    return _pictureEntries;
            
                _pictureEntries = Resources.Load<PictureEntries>("PictureEntries");
                return _pictureEntries;
            }
        }
    }
}
