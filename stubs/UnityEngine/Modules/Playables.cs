// Stand-in for the Unity engine's timeline director (UnityEngine.Playables), written for this project's scripts: nothing is animated, playback runs for the director's duration on the frame loop.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    public class PlayableDirector : Behaviour
    {
        public event Action<PlayableDirector> played, paused, stopped;
        bool hooked;
        public double duration { get; set; }
        public double time { get; set; }
        public PlayState state { get; private set; }

        public void Play()
        {
            state = PlayState.Playing;
            if (!hooked) { hooked = true; EngineHost.FrameUpdate += Tick; }
            played?.Invoke(this);
        }
        public void Pause() { state = PlayState.Paused; paused?.Invoke(this); }
        public void Stop() { state = PlayState.Paused; time = 0; stopped?.Invoke(this); }

        void Tick()
        {
            if (this == null) { EngineHost.FrameUpdate -= Tick; hooked = false; return; }
            if (state != PlayState.Playing || !isActiveAndEnabled) return;
            time += Time.deltaTime;
            if (time >= duration) Stop();
        }
    }
}
