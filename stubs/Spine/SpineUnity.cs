// Stand-in for Spine's Unity runtime (namespace Spine.Unity): skeleton components whose animation state advances on the engine's frame loop.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        private SkeletonData skeletonData;

        /// <summary>
        /// quiet is ignored and no skeleton file is read, so the data starts empty, whereas Spine's
        /// asset loads it from its skeleton JSON or binary and its atlas.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet) => skeletonData ??= new SkeletonData { Name = name };
    }

    // The state of one skeleton component: its data (from the asset, or its own empty data when no asset
    // is set), skeleton and animation state; it advances by the frame's delta while the component is
    // active and enabled.
    internal sealed class SkeletonHost
    {
        private readonly Behaviour owner;
        private readonly System.Func<SkeletonDataAsset> asset;
        private SkeletonData ownData;
        private Skeleton skeleton;
        private AnimationState state;
        private bool ticking;

        public SkeletonHost(Behaviour owner, System.Func<SkeletonDataAsset> asset)
        {
            this.owner = owner;
            this.asset = asset;
        }

        public System.Action<float> Tick;

        public SkeletonData Data
        {
            get
            {
                var a = asset();
                return a != null ? a.GetSkeletonData(false) : ownData ??= new SkeletonData { Name = owner.name };
            }
        }

        public Skeleton Skeleton
        {
            get
            {
                if (skeleton == null || skeleton.Data != Data) skeleton = new Skeleton(Data);
                Listen();
                return skeleton;
            }
        }

        public AnimationState State
        {
            get
            {
                if (state == null || state.Data.SkeletonData != Data) state = new AnimationState(new AnimationStateData(Data));
                Listen();
                return state;
            }
        }

        private void Listen()
        {
            if (ticking) return;
            ticking = true;
            EngineHost.FrameUpdate += OnFrame;
        }

        private void OnFrame()
        {
            if (owner == null)
            {
                EngineHost.FrameUpdate -= OnFrame;
                ticking = false;
                return;
            }
            if (!owner.isActiveAndEnabled) return;
            try { Tick(Time.deltaTime); }
            catch (System.Exception e) { Debug.LogException(e, owner); }
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        private SkeletonHost host;

        private SkeletonHost Host => host ??= new SkeletonHost(this, () => skeletonDataAsset) { Tick = Update };

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
        public AnimationState AnimationState => Host.State;

        /// <summary>
        /// Only advances the animation state, whereas Spine's component also applies it to the
        /// skeleton.
        /// </summary>
        public void Update(float deltaTime) => AnimationState.Update(deltaTime * timeScale);
    }

    public class SkeletonMecanim : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        private SkeletonHost host;

        private SkeletonHost Host => host ??= new SkeletonHost(this, () => skeletonDataAsset) { Tick = Update };
        public Skeleton Skeleton => Host.Skeleton;

        // Driven by the object's Animator: there is no animation state of its own to advance.
        public void Update(float deltaTime) { }
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        public bool freeze;
        private SkeletonHost host;

        private SkeletonHost Host => host ??= new SkeletonHost(this, () => skeletonDataAsset) { Tick = Update };
        public SkeletonData SkeletonData => Host.Data;
        public Skeleton Skeleton => Host.Skeleton;
        public AnimationState AnimationState => Host.State;

        public void Update(float deltaTime)
        {
            if (!freeze) AnimationState.Update(deltaTime * timeScale);
        }

        /// <summary>
        /// Empty here, whereas Spine applies the animation state to the skeleton here.
        /// </summary>
        public void ApplyAnimation() { }
    }

    public class SkeletonPartsRenderer : MonoBehaviour
    {
    }

    public class SkeletonRenderSeparator : MonoBehaviour
    {
        public List<SkeletonPartsRenderer> partsRenderers = new();
    }
}
