/*
 * Boolean variable store in which a key is true exactly when it is in a string set. A nested DTO
 * carries that set as a list for saving. Instances come only from Default or FromSave, because the
 * constructor is private. GetDTO turns the live set back into a DTO.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using UnityEngine;

namespace TrustYourDoctor.Core.GameVariables
{
    public class FlagsVariableContainer : IVariablesContainer<string, bool>
    {
        private HashSet<string> addedFlags;

        [NotNull]
        [Serializable]
        public class DTO
        {
            /// <summary>
            /// Stored as a List because Unity serialization handles lists but not HashSet.
            /// </summary>
            [SerializeField] private List<string> flags;
            
            public DTO(){}
            
            public DTO(HashSet<string> flags)
            {
                this.flags = new List<string>(flags);
            }
            
            public HashSet<string> Deserialize()
            {
                // A null or empty list yields an empty set, and duplicate entries collapse into
                // one.
                return !flags.IsNullOrEmpty() ? new HashSet<string>(flags) : new HashSet<string>();
            }
        }

        public static FlagsVariableContainer Default => new()
        {
            addedFlags = new HashSet<string>()
        };
        
        public static FlagsVariableContainer FromSave([CanBeNull] DTO saveData)
        {
            // Without save data the container starts empty.
            if (saveData == null)
            {
                return Default;
            }

            return new FlagsVariableContainer()
            {
                addedFlags = saveData.Deserialize()
            };
        }
        
        public DTO GetDTO()
        {
            return new DTO(addedFlags);
        }
        
        private FlagsVariableContainer(){}

        public bool GetVariable(string argKey)
        {
            return addedFlags.Contains(argKey);
        }
        
        public void SetVariable(string argKey, bool argValue)
        {
            // true adds the key and false removes it. Repeating either call is harmless, and
            // removing an absent key does nothing.
            if (argValue)
            {
                addedFlags.Add(argKey);
                return;
            }
            
            addedFlags.Remove(argKey);
        }
    }
}
