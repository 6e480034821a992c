/*
 * JSON shape of the mods file: an array of entry strings, each a mod name optionally followed by
 * underscore-separated arguments.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.Mods
{
    [Serializable]
    public class ModData
    {
        [SerializeField]
        public string[] mods;
        public static ModData GenerateExampleMods()
        {
            return new()
            {
                mods = new string[]
                {
                    "exampleMod",
                    "exampleMod2_arg1_arg2"
                }
            };
        }
    }
}
