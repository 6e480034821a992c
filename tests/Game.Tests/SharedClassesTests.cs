/*
 * Checks five shared pieces of the game against the running engine: the fishman save module's JSON
 * round trip together with the live gameplay records, a serialized list that keeps each entry's
 * own type, UIAnimator playing single, looping, ping-pong and awaited animations, a tweened move
 * animation restarted midway, and a VFX effect whose delayed start is dropped when its object is
 * deactivated. Each test first calls Fixture.Reset, since SaveUtils.SaveData and
 * GameModulesHandler.GameModules are static and shared between tests. Timing checks step
 * EngineHost frame by frame, and the tolerances written as fractions of 1/60 s put one frame at
 * 1/60 s, which the frame counts below rely on.
 */
using System.Collections;
using Evdevel.UI.Animator;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Level.VileEffect;
using TrustYourDoctor.Runtime.VFX;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SharedClassesTests
    {
        [Fact]
        public void FishmanSaveKeepsItsDictionariesAndTheLiveRecordsAcrossASaveAndLoad()
        {
            Fixture.Reset();
            var save = SaveUtils.SaveData.AddModule<FishmanSaveModule>(false);
            // Id 3 is registered twice, and the second entry (level 2) is the one read back after
            // loading, so a repeated id replaces the earlier entry rather than adding to it.
            save.RegisterHealedFishmen(3, new HealedFishmanData { transformLevelWhenHealed = 1 });
            save.RegisterHealedFishmen(3, new HealedFishmanData { transformLevelWhenHealed = 2 });
            // Id 4 is registered and then removed, so the loaded save must not know it.
            save.RegisterHealedFishmen(4, new HealedFishmanData { transformLevelWhenHealed = 1 });
            save.RemoveHealedFishman(4);
            save.RegisterDeadFishmen(5, new KilledFishmanData { transformLevelWhenKilled = 3 });
            // EventGameModule goes in before ClassicFishmanModule, the same order used again after
            // loading.
            GameModulesHandler.GameModules.AddModule<EventGameModule>();
            var gameplay = GameModulesHandler.GameModules.AddModule<ClassicFishmanModule>();
            GameModulesHandler.GameModules.Start();
            // Record 7 lives only in the gameplay module, not in the save module, so its return
            // after loading shows that the save carries the live records.
            gameplay.FishmanRecords[7] = new FishmanData { transformLevel = 2 };

            // This JSON is the only thing that crosses the reset below.
            var json = SaveUtils.SaveData.GetJsonSaveData();
            Fixture.Reset();
            var loaded = new SaveData();
            loaded.LoadSaveData(json);
            SaveUtils.LoadByData(loaded);
            // The record loaded for the gameplay module must survive this intermediate save, since
            // the module added afterwards still finds record 7.
            SaveUtils.SaveData.GetJsonSaveData(); // saved while no gameplay module is there yet
            GameModulesHandler.GameModules.AddModule<EventGameModule>();
            gameplay = GameModulesHandler.GameModules.AddModule<ClassicFishmanModule>();
            GameModulesHandler.GameModules.Start();

            save = SaveUtils.SaveData.GetModule<FishmanSaveModule>();
            Assert.Equal(2, gameplay.FishmanRecords[7].transformLevel);
            // Single rules out the record being duplicated by the extra save or the second Start.
            Assert.Single(gameplay.FishmanRecords);
            Assert.True(save.GetTreatedFishman(3, out var healed));
            Assert.Equal(2, healed.transformLevelWhenHealed);
            Assert.False(save.GetTreatedFishman(4, out _));
            Assert.True(save.GetDeadFishman(5, out var killed));
            // One registered death gives a KillCount of 1, and the tuple checks the count and the
            // level in one assert.
            Assert.Equal((1, 3), (save.KillCount, killed.transformLevelWhenKilled));
        }

        [Fact]
        public void AssetPolymorphListReadsBackEachEntryWithItsOwnType()
        {
            Fixture.Reset();
            var age = new AgeRestriction();
            // Fixture.Set writes the named field, so the bounds 10 and 20 and the nested list
            // become part of the serialized text.
            Fixture.Set(age, "minAge", 10);
            Fixture.Set(age, "maxAge", 20);
            // The age entry carries its own PolymorphList, so the round trip also covers a
            // polymorphic list nested inside a polymorphic entry.
            var medicines = new PolymorphList<RestrictedMedicine> { new HealthTypeRestrictedMedicine() };
            Fixture.Set(age, "restrictedMedicines", medicines);
            var asset = ScriptableObject.CreateInstance<RestrictionsDatabase>();
            asset.restrictions.Add(age);
            asset.restrictions.Add(new GenderRestriction());

            // FromJsonOverwrite fills an existing instance, which is the JsonUtility route for
            // ScriptableObject types because FromJson cannot create them.
            var json = JsonUtility.ToJson(asset);
            var back = ScriptableObject.CreateInstance<RestrictionsDatabase>();
            JsonUtility.FromJsonOverwrite(json, back);

            Assert.Equal(2, back.restrictions.Count);
            Assert.IsType<AgeRestriction>(back.restrictions[0]);
            Assert.IsType<GenderRestriction>(back.restrictions[1]);
            // Serializing the read-back asset to the same text covers the fields not asserted one
            // by one, including the nested medicine's type.
            Assert.Equal(json, JsonUtility.ToJson(back));
        }

        [Fact]
        public void UIAnimatorPlaysItsTweensToTheirEndValues()
        {
            Fixture.Reset();
            var (panel, icon, animator) = Scenes.AnimatedPanel();
            // The fade runs from 0 to 1 over 0.5 s starting at time 0, and the move on channel 1
            // starts at 0.25 s and lasts 0.5 s, so the animation as a whole ends at 0.75 s.
            animator.animations.Add(new UIAnimation
            {
                key = "show",
                tweenNodes =
                {
                    Fade(0, 1, 0.5f).tweenNodes[0],
                    new TweenNode
                    {
                        startTime = 0.25f, duration = 0.5f, channel = 1,
                        tween = new MoveTween { bindingKey = "icon", anchoredPosition = true, endPosition = new Vector2(100, 0) }
                    }
                }
            });
            int ends = 0;
            animator.Play("show");
            // The end callback is assigned after Play, yet the count below still reaches 1, so the
            // callback is read when the animation ends, not when it starts.
            animator.onAnimationEnd = () => ends++;

            // 15 frames are 0.25 s, half of the 0.5 s fade, so alpha is near 0.5.
            EngineHost.RunFrames(15);
            Assert.InRange(panel.GetComponent<CanvasGroup>().alpha, 0.45f, 0.55f);
            // After 43 frames, about 0.717 s, the move is (0.717 − 0.25) / 0.5 ≈ 93% done, putting
            // x near 93 of 100 with the range leaving room for easing. The 0.75 s end has not
            // passed yet, so no end call has come.
            EngineHost.RunFrames(28);
            Assert.Equal(0, ends);
            Assert.InRange(((RectTransform)icon.transform).anchoredPosition.x, 80, 99);

            // 53 frames, about 0.883 s, are past the 0.75 s end: there is one end call, playback
            // has stopped, and both tweens sit exactly on their end values.
            EngineHost.RunFrames(10);
            Assert.Equal(1, ends);
            Assert.False(animator.IsPlaying);
            Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(new Vector2(100, 0), ((RectTransform)icon.transform).anchoredPosition);
        }

        /// <summary>
        /// Builds a one-node animation. The collection initializer adds the node to the tweenNodes
        /// list the UIAnimation already holds, and the first test borrows that node by index.
        /// </summary>
        private static UIAnimation Fade(float from, float to, float duration, string key = "", AnimationType type = AnimationType.Single)
        {
            var node = new TweenNode { duration = duration, tween = new FadeTween { startAlpha = from, endAlpha = to } };
            return new UIAnimation { key = key, animationType = type, tweenNodes = { node } };
        }

        /// <summary>
        /// Coroutine that waits on UiAnimatorAwaiter.Await and then reports, letting the test time
        /// when awaiting the animator returns.
        /// </summary>
        private static IEnumerator AwaitAnimator(UIAnimator animator, System.Action resumed)
        {
            yield return UiAnimatorAwaiter.Await(animator);
            resumed();
        }

        [Fact]
        public void UIAnimatorLoopsAndPingPongsUntilCutAndIsAwaitedToTheEnd()
        {
            Fixture.Reset();
            var panel = new GameObject("Widget", typeof(RectTransform), typeof(CanvasGroup), typeof(UIAnimator));
            var group = panel.GetComponent<CanvasGroup>();
            var animator = panel.GetComponent<UIAnimator>();
            animator.animations.AddRange(new[]
            {
                Fade(0, 1, 0.5f, "pulse", AnimationType.Loop), Fade(0, 1, 0.5f, "wave", AnimationType.PingPong), Fade(1, 0, 0.25f, "Hide")
            });
            int ends = 0;
            animator.onAnimationEnd = () => ends++;

            // Loop with 0.5 s per pass: 36 frames are 0.6 s, which is 0.1 s into the second pass,
            // so alpha is near 0.2.
            animator.Play("pulse");
            EngineHost.RunFrames(36);
            Assert.InRange(group.alpha, 0.15f, 0.25f);
            // Playing another key cuts the loop without an end call. Ping-pong over 0.6 s goes up
            // to 1 in 0.5 s and then comes 0.1 s back down, so alpha is near 0.8.
            animator.Play("wave");
            EngineHost.RunFrames(36);
            Assert.InRange(group.alpha, 0.75f, 0.85f);
            Assert.True(animator.IsPlaying);
            Assert.Equal(0, ends);

            // start is taken before Play, so the measured wait covers the whole 0.25 s Hide fade.
            float resumedAt = -1, start = Time.time;
            animator.Play("Hide");
            animator.StartCoroutine(AwaitAnimator(animator, () => resumedAt = Time.time));
            Assert.True(EngineHost.RunUntil(() => resumedAt >= 0, 60));
            // The awaiter resumes at 0.25 s, allowing up to one and a half frames late and a
            // hundredth of a second early.
            Assert.InRange(resumedAt - start, 0.24f, 0.25f + 1.5f / 60);
            // Only Hide reached its end: the cut loop and ping-pong add no end calls, and alpha
            // sits on Hide's end value of 0.
            Assert.Equal((1, 0f), (ends, group.alpha));
        }

        [Fact]
        public void DoTweenAnimationEndsAfterItsTweensAndARestartDropsTheFirstEnd()
        {
            Fixture.Reset();
            // The parent sits at x 10 while targetPoint is (2, 0, 0); the final check on
            // localPosition shows that the move targets the local position.
            var parent = new GameObject("Level");
            parent.transform.position = new Vector3(10, 0, 0);
            var animation = new GameObject("Vile").AddComponent<MoveAnimation>();
            animation.transform.SetParent(parent.transform, false);
            Fixture.Set(animation, "targetPoint", new Vector3(2, 0, 0));

            int started = 0, firstEnds = 0;
            float endedAt = -1;
            // The first run gets 30 frames, 0.5 s, before it is restarted.
            animation.PlayAnimation(() => started++, () => firstEnds++);
            EngineHost.RunFrames(30);
            float restart = Time.time;
            animation.PlayAnimation(() => started++, () => endedAt = Time.time);

            Assert.True(EngineHost.RunUntil(() => endedAt >= 0, 300));
            Assert.Equal(2, started);
            // The restart drops the first run's end callback, while the start callbacks of both
            // runs fired.
            Assert.Equal(0, firstEnds);
            // The end comes 1.5 s after the restart, up to two and a half frames late, so the
            // restart times the tween from its new start.
            Assert.InRange(endedAt - restart, 1.5f, 1.5f + 2.5f / 60);
            Assert.Equal(new Vector3(2, 0, 0), animation.transform.localPosition);
        }

        [Fact]
        public void DelayedCallRunsAfterItsTimeUnlessTheObjectIsDeactivated()
        {
            Fixture.Reset();
            // Each effect gets its own GameObject and ParticleSystem, wired into _particleSystem,
            // with a 0.5 s effectDelay.
            VfxController NewEffect()
            {
                var effect = new GameObject("Vfx", typeof(ParticleSystem)).AddComponent<VfxController>();
                Fixture.Set(effect, "_particleSystem", effect.GetComponent<ParticleSystem>());
                Fixture.Set(effect, "effectDelay", 0.5f);
                return effect;
            }
            var shown = NewEffect();
            var hidden = NewEffect();
            shown.PlayEffect();
            hidden.PlayEffect();
            // hidden is deactivated in the same frame its delay began.
            hidden.gameObject.SetActive(false);

            // 29 frames are about 0.483 s, short of the 0.5 s delay; two more frames make 0.517 s,
            // past it.
            EngineHost.RunFrames(29);
            Assert.False(shown.GetComponent<ParticleSystem>().isPlaying);
            EngineHost.RunFrames(2);
            Assert.True(shown.GetComponent<ParticleSystem>().isPlaying);
            // Reactivating does not bring the dropped call back: after 40 more frames the hidden
            // effect still has not played.
            hidden.gameObject.SetActive(true);
            EngineHost.RunFrames(40);
            Assert.False(hidden.GetComponent<ParticleSystem>().isPlaying);
        }
    }
}
