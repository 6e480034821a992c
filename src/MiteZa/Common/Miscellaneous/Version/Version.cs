/*
 * A serializable two-number version whose text form is "v.major.minor". The string constructor
 * parses that same form back. Every equality operator compares these text forms, so a Version can
 * be tested against another Version or directly against a string.
 */
using System;
using UnityEngine;

namespace MiteZa.Common.Miscellaneous.Version
{
    [Serializable]
    public struct Version
    {
        [SerializeField] private int majorVersion;
        [SerializeField] private int minorVersion;

        public Version(int argMajorVersion, int argMinorVersion)
        {
            majorVersion = argMajorVersion;
            minorVersion = argMinorVersion;
        }

        /// <summary>
        /// Expects the ToString form: "v.1.1" splits on '.' into ["v","1","1"], giving major 1 and
        /// minor 1. A string with fewer than three parts, or with a non-numeric part, makes this
        /// throw.
        /// </summary>
        public Version(string argVersion)
        {
            var splittedVersionString = argVersion.Split(".");
            majorVersion = int.Parse(splittedVersionString[1]);
            minorVersion = int.Parse(splittedVersionString[2]);
        }

        public override string ToString()
        {
            return $"v.{majorVersion}.{minorVersion}";
        }

        #region equality

        /// <summary>
        /// Two versions are equal when their rendered strings match, which means both numbers
        /// match. The string overloads compare raw text, so "1.1" without the "v." prefix never
        /// equals a Version.
        /// </summary>
        public static bool operator ==(Version argV1, Version argV2)
        {
            return argV1
                    .ToString() ==
                   argV2
                       .ToString();
        }

        public static bool operator !=(Version argV1, Version argV2)
        {
            return argV1
                    .ToString() !=
                   argV2
                       .ToString();
        }

        public static bool operator ==(Version argV1, string argV2)
        {
            return argV1
                    .ToString() ==
                   argV2;
        }

        public static bool operator !=(Version argV1, string argV2)
        {
            return argV1
                    .ToString() !=
                   argV2;
        }

        public static bool operator ==(string argV1, Version argV2)
        {
            return argV1 ==
                   argV2
                       .ToString();
        }

        public static bool operator !=(string argV1, Version argV2)
        {
            return argV1 !=
                   argV2
                       .ToString();
        }

        #endregion
    }
}
