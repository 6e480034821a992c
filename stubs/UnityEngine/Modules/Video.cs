// Stand-in for the Unity engine's video player (UnityEngine.Video), written for this project's scripts: no frames are decoded, playback runs for the clip's length on the frame loop.

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        [SerializeField] double m_Length;
        public double length => m_Length;
    }

    public class VideoPlayer : Behaviour
    {
        VideoClip clipValue;
        bool hooked;
        public VideoClip clip { get => clipValue; set { if (clipValue != value) { clipValue = value; isPrepared = false; isPlaying = false; time = 0; } } }
        public RenderTexture targetTexture { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }
        public double length => clipValue ? clipValue.length : 0.0;

        public void Prepare()
        {
            if (isPrepared || !clipValue) return;
            // Ready at once, where Unity prepares in the background and sets isPrepared on a later
            // frame.
            isPrepared = true;
        }

        public void Play()
        {
            Prepare();
            if (!isPrepared) return;
            isPlaying = true;
            if (!hooked) { hooked = true; EngineHost.FrameUpdate += Tick; }
        }

        void Tick()
        {
            if (this == null) { EngineHost.FrameUpdate -= Tick; hooked = false; return; }
            if (!isPlaying || !isActiveAndEnabled) return;
            time += Time.unscaledDeltaTime;
            if (time < length) return;
            time = length; isPlaying = false;
        }
    }
}
