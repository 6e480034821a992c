// Stand-in for the FMOD audio engine's core and Studio API (namespaces FMOD, FMOD.Studio): holds what is set, plays nothing.
using System;
using System.Collections.Generic;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_EVENT_NOTFOUND }

    [Serializable]
    public struct GUID : IEquatable<GUID>
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;

        public GUID(Guid guid)
        {
            byte[] b = guid.ToByteArray();
            Data1 = BitConverter.ToInt32(b, 0);
            Data2 = BitConverter.ToInt32(b, 4);
            Data3 = BitConverter.ToInt32(b, 8);
            Data4 = BitConverter.ToInt32(b, 12);
        }

        public bool IsNull => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;

        public static GUID Parse(string s) => new GUID(Guid.Parse(s));

        public Guid ToGuid()
        {
            var b = new byte[16];
            BitConverter.GetBytes(Data1).CopyTo(b, 0);
            BitConverter.GetBytes(Data2).CopyTo(b, 4);
            BitConverter.GetBytes(Data3).CopyTo(b, 8);
            BitConverter.GetBytes(Data4).CopyTo(b, 12);
            return new Guid(b);
        }

        public bool Equals(GUID other) => Data1 == other.Data1 && Data2 == other.Data2 && Data3 == other.Data3 && Data4 == other.Data4;
        public override bool Equals(object obj) => obj is GUID g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(Data1, Data2, Data3, Data4);
        public static bool operator ==(GUID a, GUID b) => a.Equals(b);
        public static bool operator !=(GUID a, GUID b) => !a.Equals(b);
        public override string ToString() => ToGuid().ToString("B");
    }

    public struct VECTOR
    {
        public float x, y, z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR forward;
        public VECTOR up;
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    // What an event of the stand-in knows: no banks are loaded, so nothing about an event's content
    // is known; its length is 0 ms and, since nothing ends on its own here, it is not a one-shot.
    public struct EventDescription
    {
        internal GUID id;
        internal bool valid;
        public RESULT getLength(out int length) { length = 0; return valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE; }
        public RESULT isOneshot(out bool oneshot) { oneshot = false; return valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE; }
    }

    internal sealed class EventInstanceState
    {
        public EventDescription description;
        public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        public bool paused;
        public bool released;
        public bool destroyed;
        public ATTRIBUTES_3D attributes;
        public readonly Dictionary<string, float> parameters = new();
        public readonly Dictionary<string, string> labels = new();
    }

    // A handle: copies share the same instance, the default handle is invalid.
    public struct EventInstance
    {
        internal EventInstanceState s;

        internal EventInstance(EventDescription description) { s = new EventInstanceState { description = description }; }

        private bool Alive => s != null && !s.destroyed;

        public bool isValid() => Alive;

        /// <summary>
        /// The state becomes PLAYING at once, whereas FMOD Studio can report STARTING until the
        /// instance has actually begun.
        /// </summary>
        public RESULT start()
        {
            if (!Alive) return RESULT.ERR_INVALID_HANDLE;
            s.state = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>
        /// mode is ignored and the state becomes STOPPED at once, whereas in FMOD Studio
        /// ALLOWFADEOUT lets the event fade out and report STOPPING until it ends.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (!Alive) return RESULT.ERR_INVALID_HANDLE;
            s.state = PLAYBACK_STATE.STOPPED;
            if (s.released) s.destroyed = true;
            return RESULT.OK;
        }

        // A released instance goes on until it stops, then its handle becomes invalid.
        public RESULT release()
        {
            if (!Alive) return RESULT.ERR_INVALID_HANDLE;
            s.released = true;
            if (s.state == PLAYBACK_STATE.STOPPED) s.destroyed = true;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = Alive ? s.state : PLAYBACK_STATE.STOPPED;
            return Alive ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getDescription(out EventDescription description)
        {
            description = Alive ? s.description : default;
            return Alive ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPaused(bool paused) { if (!Alive) return RESULT.ERR_INVALID_HANDLE; s.paused = paused; return RESULT.OK; }
        public RESULT getPaused(out bool paused) { paused = Alive && s.paused; return Alive ? RESULT.OK : RESULT.ERR_INVALID_HANDLE; }
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) { if (!Alive) return RESULT.ERR_INVALID_HANDLE; s.attributes = attributes; return RESULT.OK; }

        /// <summary>
        /// Any name is accepted and ignoreseekspeed is ignored, whereas FMOD Studio returns an
        /// error for a parameter the event does not have.
        /// </summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (!Alive) return RESULT.ERR_INVALID_HANDLE;
            s.parameters[name] = value;
            s.labels.Remove(name);
            return RESULT.OK;
        }

        /// <summary>
        /// Any name and label are kept, whereas FMOD Studio rejects a label that the parameter does
        /// not define.
        /// </summary>
        public RESULT setParameterByNameWithLabel(string name, string label, bool ignoreseekspeed = false)
        {
            if (!Alive) return RESULT.ERR_INVALID_HANDLE;
            s.labels[name] = label;
            return RESULT.OK;
        }
    }

    // A mixer handle; copies share the same values.
    internal sealed class MixerState
    {
        public float volume = 1f;
    }

    public struct VCA
    {
        internal MixerState s;

        public RESULT setVolume(float volume) { if (s == null) return RESULT.ERR_INVALID_HANDLE; s.volume = volume; return RESULT.OK; }
        public RESULT getVolume(out float volume) { volume = s?.volume ?? 0f; return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }
    }
}
