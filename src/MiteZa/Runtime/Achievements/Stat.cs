/*
 * Serializable stat definition with type, bounds, window, defaults and names; Id reads and writes
 * the id field directly. steamContains is excluded from serialization and is cleared by
 * SteamStatsLoader when a Steam lookup fails.
 */
using System;

namespace MiteZa.Runtime.Achievements
{
    [Serializable]
    public class Stat : IGetId
    {
        public int id;
        public StatType statType;
        public SetBy setBy;
        public bool incrementOnly;
        public float minValue;
        public float maxValue;
        public float window;
        public float defaultValue;
        public bool aggregated;

        public int Id
        {
            get => id;
            set => id = value;
        }

        public string apiName = "API_NAME";
        public float maxChange = 1.0f;
        public string displayName = "DISPLAY NAME";
        [NonSerialized]
        public bool steamContains = true;

        public enum StatType
        {
            Int,
            Float,
            Avgrate
        }
    }
}
