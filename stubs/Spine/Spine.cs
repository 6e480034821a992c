// Stand-in for the Spine skeletal animation runtime (namespace Spine): skeletons, animations and an animation state whose tracks run on time.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }
        public float Duration { get; set; }

        public override string ToString() => Name;
    }

    public class Skin
    {
        public Skin(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    // No skeleton file is read: an animation or skin asked for by name is part of the data from then on
    // (an animation lasts DefaultAnimationDuration seconds unless its Duration is set).
    public class SkeletonData
    {
        public const float DefaultAnimationDuration = 1f;

        public string Name { get; set; }
        public List<Animation> Animations { get; } = new();
        public List<Skin> Skins { get; } = new();

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName));
            var animation = Animations.Find(a => a.Name == animationName);
            // An unknown name is added to the data here, whereas Spine returns null for it.
            if (animation == null) Animations.Add(animation = new Animation(animationName, DefaultAnimationDuration));
            return animation;
        }

        public Skin FindSkin(string skinName)
        {
            if (skinName == null) throw new ArgumentNullException(nameof(skinName));
            var skin = Skins.Find(s => s.Name == skinName);
            if (skin == null) Skins.Add(skin = new Skin(skinName));
            return skin;
        }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data; }

        public SkeletonData Data { get; }
        public Skin Skin { get; private set; }

        /// <summary>
        /// Any name gives a skin here, whereas Spine throws for a skin that the data does not have.
        /// </summary>
        public void SetSkin(string skinName) => Skin = Data.FindSkin(skinName);

        /// <summary>
        /// Empty here, whereas Spine resets each slot's attachment and color to the setup pose.
        /// </summary>
        public void SetSlotsToSetupPose() { }
    }

    public class AnimationStateData
    {
        private readonly Dictionary<(Animation, Animation), float> mixes = new();

        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }

        public SkeletonData SkeletonData { get; }

        public void SetMix(Animation from, Animation to, float duration) => mixes[(from, to)] = duration;

        /// <summary>
        /// An unset pair gives 0, and there is no DefaultMix to fall back on as Spine has.
        /// </summary>
        public float GetMix(Animation from, Animation to) =>
            from != null && to != null && mixes.TryGetValue((from, to), out var d) ? d : 0f;
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal bool completedOnce;

        public TrackEntry Next => next;
        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public bool Reverse { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float TrackTime { get; set; }
        public float Delay { get; set; }
        public float MixDuration { get; set; }
        public float AnimationEnd => Animation?.Duration ?? 0f;

        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnComplete() => Complete?.Invoke(this);

        public override string ToString() => Animation?.Name ?? "<none>";
    }

    // Each track plays one entry at a time; entries added behind it start when their delay has passed
    // on the current one's track time. Complete fires each time an entry reaches its animation's end
    // (every loop for a looping one).
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private readonly List<TrackEntry> tracks = new();

        public AnimationState(AnimationStateData data) { Data = data; }

        public AnimationStateData Data { get; }

        public event TrackEntryDelegate Complete;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            var current = GetCurrent(trackIndex);
            var entry = NewEntry(trackIndex, animation, loop, current);
            if (current != null) ClearQueue(current);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            var last = GetCurrent(trackIndex);
            while (last?.next != null) last = last.next;
            var entry = NewEntry(trackIndex, animation, loop, last);
            if (last == null)
            {
                entry.Delay = Math.Max(delay, 0f);
                SetCurrent(trackIndex, entry);
                return entry;
            }
            if (delay <= 0f) delay = Math.Max(delay + TrackComplete(last) - entry.MixDuration, 0f);
            entry.Delay = delay;
            last.next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            tracks[trackIndex] = null;
            ClearQueue(current);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var entry = tracks[i];
                if (entry == null) continue;
                float d = delta;
                if (entry.Delay > 0f)
                {
                    entry.Delay -= d;
                    if (entry.Delay > 0f) continue;
                    d = -entry.Delay;
                    entry.Delay = 0f;
                }

                float before = entry.TrackTime;
                entry.TrackTime += d * entry.TimeScale;
                FireCompletes(entry, before);
                if (tracks[i] != entry) continue;

                var next = entry.next;
                // The next entry replaces this one at once, with no mixing from it and no
                // crossfade over MixDuration as in Spine. MixDuration here only shortens the delay
                // computed in AddAnimation.
                if (next != null && entry.TrackTime >= next.Delay)
                {
                    float overflow = entry.TrackTime - next.Delay;
                    entry.next = null;
                    next.Delay = 0f;
                    next.TrackTime = entry.TimeScale == 0f ? 0f : overflow / entry.TimeScale * next.TimeScale;
                    SetCurrent(i, next);
                }
            }
        }

        private void FireCompletes(TrackEntry entry, float before)
        {
            float duration = entry.AnimationEnd;
            int count;
            if (duration <= 0f) count = entry.Loop || !entry.completedOnce ? 1 : 0;
            else if (entry.Loop) count = Math.Max(0, (int)Math.Floor(entry.TrackTime / duration) - (int)Math.Floor(before / duration));
            else count = !entry.completedOnce && entry.TrackTime >= duration ? 1 : 0;
            for (int n = 0; n < count && tracks[entry.TrackIndex] == entry; n++)
            {
                entry.completedOnce = true;
                entry.OnComplete();
                Complete?.Invoke(entry);
            }
        }

        private TrackEntry NewEntry(int trackIndex, Animation animation, bool loop, TrackEntry last) => new TrackEntry
        {
            TrackIndex = trackIndex,
            Animation = animation,
            Loop = loop,
            MixDuration = last == null ? 0f : Data.GetMix(last.Animation, animation)
        };

        private static float TrackComplete(TrackEntry entry)
        {
            float duration = entry.AnimationEnd;
            if (duration <= 0f) return 0f;
            if (!entry.Loop) return duration;
            return duration * ((float)Math.Floor(entry.TrackTime / duration) + 1f);
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
        }

        private static void ClearQueue(TrackEntry entry) => entry.next = null;
    }
}
