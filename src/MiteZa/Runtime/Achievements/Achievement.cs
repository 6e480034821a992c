/*
 * Holds one achievement's serialized definition: api and display texts, the stat it tracks with
 * its value range, icons, and a reward stored by reference so a derived IReward type is kept.
 */
using System;
using com.MiteZa.Common.Reward;
using MiteZa.Extensions;
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace MiteZa.Runtime.Achievements
{
    [Serializable]
    public class Achievement
    {
        public string apiName = "API_NAME";
        public string displayName = "DISPLAY NAME";
        public string description = "DESCRIPTION";
        public string stat;
        public float minValue;
        public float maxValue;
        public SetBy setBy;
        public bool isHidden;
        public Sprite achievedIcon;
        public Sprite unachievedIcon;

        /// <summary>
        /// Not saved with the asset, so it starts true on every new instance.
        /// </summary>
        [NonSerialized]
        public bool steamContains = true;

        [PolymorphEditor]
        [SerializeReference]
        public IReward reward;
    }
}
