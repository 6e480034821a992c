/*
 * Serializable store of named float values for a character.
 */
using System;
using MiteZa.Extensions;
using MiteZa.GameModules;
using UnityEngine;
using TrustYourDoctor.Core.GameVariables;

namespace TrustYourDoctor.Runtime.Variables
{
    [Serializable]
    public class CharacterVariables : IVariablesContainer<string, float>
    {
        [SerializeField] private SerializableDictionary<string, float> values = new SerializableDictionary<string, float>();
        
        public float GetVariable(string argKey)
        {
            // Reads the key directly with no default, so check HasVariable for keys that may be
            // absent.
            return values[argKey];
        }

        public bool HasVariable(string argKey)
        {
            return values.ContainsKey(argKey);
        }

        public void SetVariable(string argKey, float argValue)
        {
            // Assigns through the indexer, the same call for a new key and for an existing one.
            values[argKey] = argValue;
        }
    }

    
}
