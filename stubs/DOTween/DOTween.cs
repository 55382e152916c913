// Stand-in for DOTween (DG.Tweening): tweens and sequences advanced by frame time from a hidden ticker component.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Lacks DOTween's Flash, InFlash, OutFlash and InOutFlash eases and its internal entries.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal bool active = true, started, complete, nested;
        internal float delay, left, duration, pos, elapsed;
        internal int loops = 1, done;
        internal TweenCallback onStepComplete;

        internal float Full => delay + duration * Math.Max(loops, 1);
        internal virtual void Startup() { }
        internal abstract void Render(float p);
        internal abstract void Restart();
        internal abstract bool Gone();
        internal virtual void Deactivate() => active = false;

        internal void Rewind()
        {
            done = 0; pos = 0; elapsed = 0; complete = false; left = delay;
            Restart();
        }

        // Moves the tween forward by dt: delay, then loops (each loop end fires OnStepComplete).
        internal void Advance(float dt)
        {
            if (complete || !active) return;
            elapsed += dt;
            if (left > 0) { left -= dt; if (left > 0) return; dt = -left; left = 0; }
            if (!started) { started = true; Startup(); }
            pos += dt;
            while (pos >= duration)
            {
                Render(duration);
                done++;
                onStepComplete?.Invoke();
                if (!active) return;
                if ((loops >= 0 && done >= loops) || duration <= 0) { complete = true; pos = 0; return; }
                pos -= duration;
                Restart();
            }
            Render(pos);
        }
    }

    public class Tweener : Tween
    {
        internal Object target;
        internal Func<Action<float>> init;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        Action<float> set;

        internal Tweener() { }
        internal override void Startup() => set = init();
        internal override void Restart() { if (started) Render(0); }
        internal override bool Gone() => (object)target != null && target == null;

        internal override void Render(float p)
        {
            float x = duration > 0 ? p / duration : 1;
            if (curve != null) set(curve.Evaluate(x * (curve.length > 0 ? curve[curve.length - 1].time : 1)));
            else set(Eval(ease, x));
        }

        static float Eval(Ease e, float t)
        {
            int i = e == Ease.Unset ? (int)Ease.OutQuad : (int)e;
            if (i < 2) return t;
            int f = (i - 2) / 3, k = (i - 2) % 3;
            return k == 0 ? In(f, t, false) : k == 1 ? 1 - In(f, 1 - t, false)
                : t < .5f ? In(f, 2 * t, true) / 2 : 1 - In(f, 2 - 2 * t, true) / 2;
        }

        // The "in" curve of each family (sine, quad, cubic, quart, quint, expo, circ, elastic, back, bounce).
        static float In(int f, float t, bool inOut)
        {
            switch (f)
            {
                case 0: return 1 - MathF.Cos(t * MathF.PI / 2);
                case 5: return t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
                case 6: return 1 - MathF.Sqrt(MathF.Max(0, 1 - t * t));
                case 7:
                    {
                        if (t <= 0 || t >= 1) return t;
                        float p = inOut ? .45f : .3f, a = 1.70158f, s = p / (2 * MathF.PI) * MathF.Asin(1 / a);
                        return -(a * MathF.Pow(2, 10 * (t - 1)) * MathF.Sin((t - 1 - s) * 2 * MathF.PI / p));
                    }
                case 8: { float s = inOut ? 1.70158f * 1.525f : 1.70158f; return t * t * ((s + 1) * t - s); }
                case 9: return 1 - OutBounce(1 - t);
                default: return MathF.Pow(t, f + 1);
            }
        }

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + .75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + .9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + .984375f;
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        float last;

        internal Sequence() { }
        internal override bool Gone() => items.Exists(i => i.t.Gone());

        internal override void Deactivate()
        {
            active = false;
            foreach (var i in items) i.t.Deactivate();
        }

        internal void Add(float at, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.nested = true;
            items.Add((at, t));
            duration = Math.Max(duration, at + t.Full);
        }

        internal void Shift(float d)
        {
            for (int i = 0; i < items.Count; i++) items[i] = (items[i].at + d, items[i].t);
            duration += d;
        }

        internal override void Restart()
        {
            for (int i = items.Count - 1; i >= 0; i--) items[i].t.Rewind();
            last = 0;
        }

        internal override void Render(float p)
        {
            foreach (var (at, t) in items)
            {
                float full = t.Full;
                if (at > p || at + full < last) continue;
                float to = Math.Min(p - at, full);
                if (to > t.elapsed || (to >= full && !t.complete)) t.Advance(Math.Max(0, to - t.elapsed));
                if (!active) return;
            }
            last = p;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static Core.DOTweenComponent ticker;

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T t) where T : Tween
        {
            if (!ticker)
            {
                var go = new GameObject("[DOTween]");
                ticker = go.AddComponent<Core.DOTweenComponent>();
                Object.DontDestroyOnLoad(go);
            }
            tweens.Add(t);
            return t;
        }

        internal static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.nested) continue;
                if (!t.Gone()) t.Advance(dt);
                if (t.active && (t.complete || t.Gone())) t.Kill();
            }
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// No complete argument here, unlike DOTween's Kill(bool complete = false), which can first
        /// jump the tween to its end.
        /// </summary>
        public static void Kill(this Tween t)
        {
            if (t == null || !t.active || t.nested) return;
            t.Deactivate();
            DOTween.tweens.Remove(t);
        }

        public static float ElapsedPercentage(this Tween t)
        {
            if (t == null || !t.active) return 0;
            if (t.complete || t.duration <= 0) return 1;
            return t.loops < 0 ? t.pos / t.duration : (t.done * t.duration + t.pos) / (t.duration * t.loops);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            if (t != null) { t.ease = ease; t.curve = null; }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tweener
        {
            if (t != null) t.curve = curve;
            return t;
        }

        /// <summary>
        /// No LoopType argument: every loop restarts from the start, like DOTween's
        /// LoopType.Restart; Yoyo and Incremental are not available.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active && !t.started) t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || !t.active || t.started) return t;
            if (t is Sequence s) s.Shift(delay);
            else t.left = t.delay = delay;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStepComplete = action;
            return t;
        }

        /// <summary>
        /// DOTween's Sequence also offers Join, Insert, Prepend, AppendInterval and AppendCallback;
        /// this stub has only Append.
        /// </summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active && !s.started && t != null && t.active && !t.nested && t != s) s.Add(s.duration, t);
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        internal static Tweener To(Object target, float duration, Func<Action<float>> init) =>
            DOTween.Add(new Tweener { target = target, duration = duration, init = init });

        static Vector3 Shortest(Vector3 d) => new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));

        static float Wrap(float a)
        {
            a %= 360;
            return a > 180 ? a - 360 : a < -180 ? a + 360 : a;
        }

        /// <summary>
        /// DOTween's DOMove also takes an optional snapping flag, which these shortcuts lack.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => { var s = t.position; return e => t.position = s + (end - s) * e; });

        public static Tweener DOMoveX(this Transform t, float end, float duration) =>
            To(t, duration, () => { float s = t.position.x; return e => { var p = t.position; p.x = s + (end - s) * e; t.position = p; }; });

        public static Tweener DOMoveY(this Transform t, float end, float duration) =>
            To(t, duration, () => { float s = t.position.y; return e => { var p = t.position; p.y = s + (end - s) * e; t.position = p; }; });

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => { var s = t.localPosition; return e => t.localPosition = s + (end - s) * e; });

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => { var s = t.localScale; return e => t.localScale = s + (end - s) * e; });

        // RotateMode.Fast: each euler axis takes its shortest way to the end angle.
        public static Tweener DORotate(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => { var s = t.eulerAngles; var c = Shortest(end - s); return e => t.rotation = Quaternion.Euler(s + c * e); });

        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => { var s = t.localEulerAngles; var c = Shortest(end - s); return e => t.localRotation = Quaternion.Euler(s + c * e); });
    }
}

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        /// <summary>
        /// Every tween advances in Update by scaled deltaTime. DOTween's SetUpdate choices, such as
        /// independent or late updates, are not available here.
        /// </summary>
        void Update() => DOTween.Tick(Time.deltaTime);
    }
}
