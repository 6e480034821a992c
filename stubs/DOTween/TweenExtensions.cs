// Stand-in for DOTween (DG.Tweening): settings, control and shortcut (DO...) extension methods.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.playing && t.parent == null)
            {
                t.playing = true;
                if (t.started) t.onPlay?.Invoke();
            }
            return t;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenCompletionWait(t);

        private sealed class TweenCompletionWait : CustomYieldInstruction
        {
            private readonly Tween tween;
            public TweenCompletionWait(Tween tween) { this.tween = tween; }
            public override bool keepWaiting => tween.active && !tween.complete;
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 L(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
        private static Vector2 L(Vector2 a, Vector2 b, float p) => a + (b - a) * p;
        private static float L(float a, float b, float p) => a + (b - a) * p;
        private static Color L(Color a, Color b, float p) => new Color(L(a.r, b.r, p), L(a.g, b.g, p), L(a.b, b.b, p), L(a.a, b.a, p));

        private static Tweener V3(DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, object target) =>
            TweenFactory.Make(get, set, end, duration, L, (a, b) => a + b, target);

        private static Tweener V2(DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float duration, object target) =>
            TweenFactory.Make(get, set, end, duration, L, (a, b) => a + b, target);

        private static Tweener F(DOGetter<float> get, DOSetter<float> set, float end, float duration, object target) =>
            TweenFactory.Make(get, set, end, duration, L, (a, b) => a + b, target);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>
        /// The snapping argument is ignored here and in every other shortcut of this stub. DOTween
        /// instead rounds the tweened values to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(() => target.position, v => target.position = v, endValue, duration, target);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            F(() => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration, target);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(() => target.localPosition, v => target.localPosition = v, endValue, duration, target);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            F(() => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, target);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            V3(() => target.localScale, v => target.localScale = v, endValue, duration, target);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(() => target.rotation, q => target.rotation = q, endValue, duration, mode, target);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(() => target.localRotation, q => target.localRotation = q, endValue, duration, mode, target);

        private static Tweener Rotate(DOGetter<Quaternion> get, DOSetter<Quaternion> set, Vector3 endValue, float duration, RotateMode mode, object target)
        {
            Quaternion from = default, to = default;
            Vector3 fromEuler = default, toEuler = default;
            Tweener t = null;
            t = TweenFactory.Custom(duration, target, () =>
            {
                from = get();
                fromEuler = from.eulerAngles;
                toEuler = t.relative ? fromEuler + endValue : endValue;
                to = Quaternion.Euler(toEuler);
            }, p => set(mode == RotateMode.Fast && !t.relative ? Slerp(from, to, p) : Quaternion.Euler(L(fromEuler, toEuler, p))));
            return t;
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion from = default;
            return TweenFactory.Custom(duration, target, () => from = target.rotation, p => target.rotation = Slerp(from, endValue, p));
        }

        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 last = Vector3.zero;
            return TweenFactory.Custom(duration, target, () => last = Vector3.zero, p =>
            {
                var v = byValue * p;
                target.rotation = target.rotation * Quaternion.Euler(v - last);
                last = v;
            });
        }

        /// <summary>
        /// DOTween's DOJump returns a Sequence. This stub returns a single Tweener that adds an
        /// absolute sine arc, jumpPower high, to a straight move toward endValue.
        /// </summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 from = default;
            return TweenFactory.Custom(duration, target, () => from = target.position, p =>
                target.position = L(from, endValue, p) + Vector3.up * (jumpPower * Mathf.Abs(Mathf.Sin(Mathf.PI * numJumps * Mathf.Clamp01(p)))));
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            Vector3 from = default;
            var t = TweenFactory.Custom(duration, target, () => from = target.localPosition, p =>
            {
                float q = Mathf.Clamp01(p);
                float wave = Mathf.Sin(q * Mathf.PI * 2f * Mathf.Max(vibrato, 1));
                if (wave < 0) wave *= elasticity;
                target.localPosition = from + punch * (wave * (1f - q));
            });
            return t.SetEase(Ease.Linear);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            V2(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, target);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            V2(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, target);

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            V2(() => target.anchorMin, v => target.anchorMin = v, endValue, duration, target);

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            V2(() => target.anchorMax, v => target.anchorMax = v, endValue, duration, target);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            F(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, target);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            TweenFactory.Make(() => target.color, c => target.color = c, endValue, duration, L, (a, b) => a + b, target);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            F(() => target.alpha, a => target.alpha = a, endValue, duration, target);

        /// <summary>
        /// DOTween first checks that the material has the property and returns null when it
        /// doesn't. This stub does no such check and calls GetFloat and SetFloat directly.
        /// </summary>
        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            F(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, target);

        public static Tweener DOIntensity(this Light target, float endValue, float duration) =>
            F(() => target.intensity, v => target.intensity = v, endValue, duration, target);

        private static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            float s0, s1;
            if (dot > 0.9995f)
            {
                s0 = 1f - t;
                s1 = t;
            }
            else
            {
                float theta = Mathf.Acos(dot), sin = Mathf.Sin(theta);
                s0 = Mathf.Sin((1f - t) * theta) / sin;
                s1 = Mathf.Sin(t * theta) / sin;
            }
            var q = new Quaternion(s0 * a.x + s1 * b.x, s0 * a.y + s1 * b.y, s0 * a.z + s1 * b.z, s0 * a.w + s1 * b.w);
            float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n > 0 ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : b;
        }
    }
}
