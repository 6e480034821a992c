// Stand-in for the Unity engine's video player (UnityEngine.Video), written for this project's scripts: no frames are decoded, playback runs for the clip's length on the frame loop.
using System;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        [SerializeField] double m_Length;
        public double length => m_Length;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;

        VideoClip clipValue;
        bool hooked;
        public VideoClip clip { get => clipValue; set { if (clipValue != value) { clipValue = value; isPrepared = false; isPlaying = false; time = 0; } } }
        public RenderTexture targetTexture { get; set; }
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public double time { get; set; }
        public double length => clipValue ? clipValue.length : 0.0;

        public void Prepare()
        {
            if (isPrepared || !clipValue) return;
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            Prepare();
            if (!isPrepared) return;
            isPlaying = true; isPaused = false;
            if (!hooked) { hooked = true; EngineHost.FrameUpdate += Tick; }
            started?.Invoke(this);
        }

        void Tick()
        {
            if (this == null) { EngineHost.FrameUpdate -= Tick; hooked = false; return; }
            if (!isPlaying || !isActiveAndEnabled) return;
            time += Time.unscaledDeltaTime * playbackSpeed;
            if (time < length) return;
            if (isLooping) time -= Math.Max(length, 1e-6);
            else { time = length; isPlaying = false; }
            loopPointReached?.Invoke(this);
        }
    }
}
