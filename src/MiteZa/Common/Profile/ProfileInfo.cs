/*
 * Immutable holder for the profile name exposed through IReadOnlyProfile. Creating one logs the
 * name, and a default instance has a null name.
 */
using UnityEngine;

namespace MiteZa.Common.Profile
{
    public readonly struct ProfileInfo : IReadOnlyProfile
    {
        private readonly string _profileName;

        public string ProfileName => _profileName;

        public ProfileInfo(string argProfileName)
        {
            Debug.Log("Create profile info: " + argProfileName);
            _profileName = argProfileName;
        }
    }
}
