// Stand-in for FMOD's Unity integration (namespace FMODUnity): event references and the runtime manager; holds what is set, plays nothing.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public GUID Guid;
        public string Path;

        public bool IsNull => Guid.IsNull;

        public override string ToString() => string.IsNullOrEmpty(Path) ? Guid.ToString() : $"{Guid} ({Path})";
    }

    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(Vector3 position)
        {
            return new ATTRIBUTES_3D
            {
                position = new VECTOR { x = position.x, y = position.y, z = position.z },
                forward = new VECTOR { z = 1f },
                up = new VECTOR { y = 1f }
            };
        }
    }

    // No banks are loaded: an event is known by its GUID (a path stands for the GUID made from it).
    public static class RuntimeManager
    {
        private static readonly Dictionary<string, VCA> vcas = new();

        public static GUID PathToGUID(string path)
        {
            if (string.IsNullOrEmpty(path)) return default;
            return new GUID(new Guid(MD5.HashData(Encoding.UTF8.GetBytes(path))));
        }

        public static EventReference PathToEventReference(string path) => new EventReference { Guid = PathToGUID(path), Path = path };

        // A null GUID names no event: the handles made from it are invalid, as the API's calls report.
        public static EventDescription GetEventDescription(GUID guid)
        {
            if (guid.IsNull)
            {
                UnityEngine.Debug.LogWarning("[FMOD] Event not found: null GUID");
                return default;
            }
            return new EventDescription { id = guid, valid = true };
        }

        public static EventDescription GetEventDescription(EventReference eventReference) => GetEventDescription(eventReference.Guid);

        public static EventInstance CreateInstance(GUID guid)
        {
            var description = GetEventDescription(guid);
            return description.valid ? new EventInstance(description) : default;
        }

        public static EventInstance CreateInstance(EventReference eventReference) => CreateInstance(eventReference.Guid);

        public static VCA GetVCA(string path)
        {
            if (!vcas.TryGetValue(path, out var vca))
                vcas[path] = vca = new VCA { s = new MixerState() };
            return vca;
        }
    }
}
