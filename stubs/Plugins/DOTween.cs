// Replacement for DOTween: a small tween library. Tweens move their values over the engine
// stand-in's game time with the eases the app names (default OutQuad); PluginTicker advances them
// each frame. A killed tween stops without completing; a tween whose target was destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only four eases exist in this stub. DOTween also has Linear, the Sine, Cubic and Elastic
    /// families and others, so code naming them does not build here.
    /// </summary>
    public enum Ease { OutQuad, InOutBack, InBounce, OutBounce }
    /// <summary>
    /// This stub lacks DOTween's Incremental loop type, which adds each cycle on top of the last.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// This stub lacks DOTween's WorldAxisAdd and LocalAxisAdd modes.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal Component target;
        internal float start = Time.time, delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        internal bool killed;

        // Brings the tween to pos seconds after its start (infinity: to its end); true once it has
        // finished, by completing or because its target was destroyed.
        internal bool Goto(float pos)
        {
            if (target is { IsDestroyed: true }) { DOTween.Kill(this); return true; }
            pos -= delay;
            if (pos < 0) return false;
            bool done = float.IsPositiveInfinity(pos) || loops >= 0 && pos >= duration * loops;
            if (done) DOTween.tweens.Remove(this);
            Seek(pos, done);
            onUpdate?.Invoke();
            if (done && !killed) onComplete?.Invoke();
            return done;
        }

        internal abstract void Seek(float pos, bool done);
    }

    public sealed class Tweener : Tween
    {
        // Called when the tween starts (after its delay): reads the start value and returns the
        // setter of the eased progress, 0 at the start value and 1 at the end value.
        readonly Func<Action<float>> begin;
        Action<float> set;

        internal Tweener(Component target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
        }

        internal override void Seek(float pos, bool done)
        {
            int cycle = done ? loops - 1 : duration > 0 ? (int)(pos / duration) : 0;
            float t = done || duration <= 0 ? 1 : pos / duration - cycle;
            if (loopType == LoopType.Yoyo && cycle % 2 != 0) t = 1 - t;
            (set ??= begin())(Eval(t));
        }

        float Eval(float t)
        {
            const float s = 1.70158f * 1.525f;
            switch (ease)
            {
                case Ease.InOutBack:
                    t *= 2;
                    return t < 1 ? 0.5f * t * t * ((s + 1) * t - s) : 0.5f * ((t -= 2) * t * ((s + 1) * t + s) + 2);
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.OutBounce: return Bounce(t);
                default: return t * (2 - t);
            }
        }

        static float Bounce(float t) =>
            t < 1 / 2.75f ? 7.5625f * t * t :
            t < 2 / 2.75f ? 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f :
            t < 2.5f / 2.75f ? 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f :
            7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback call)> items = new List<(float, Tween, TweenCallback)>();
        int next;

        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            items.Add((duration, t, null));
            duration += t.delay + t.duration * t.loops;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add((duration, null, callback));
            return this;
        }

        /// <summary>
        /// The sequence's own ease and loop type are never applied here. With loops above one, its
        /// items still play only once, and the sequence completes after duration × loops. DOTween
        /// instead eases and repeats the whole timeline.
        /// </summary>
        internal override void Seek(float pos, bool done)
        {
            for (; next < items.Count && !killed; next++)
            {
                var (at, tween, call) = items[next];
                if (call == null ? !tween.Goto(done ? float.PositiveInfinity : pos - at) : pos < at && !done) return;
                call?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            ShortcutExtensions.Float(null, duration, getter, setter, endValue);

        public static Sequence Sequence() => Add(new Sequence());

        public static void KillAll(bool complete = false)
        {
            foreach (var t in tweens.ToArray()) Stop(t, complete);
        }

        internal static T Add<T>(T t) where T : Tween
        {
            PluginTicker.Ensure();
            tweens.Add(t);
            return t;
        }

        internal static void Stop(Tween t, bool complete)
        {
            if (complete && !t.killed) t.Goto(float.PositiveInfinity);
            Kill(t);
        }

        internal static void Kill(Tween t)
        {
            t.killed = true;
            tweens.Remove(t);
        }

        internal static void Tick()
        {
            foreach (var t in tweens.ToArray())
                if (!t.killed) t.Goto(Time.time - t.start);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Float(target, duration, () => target.alpha, a => target.alpha = a, endValue);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            Float(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            Make(target, duration, () =>
            {
                Color a = target.color;
                return p => target.color = new Color(L(a.r, endValue.r, p), L(a.g, endValue.g, p), L(a.b, endValue.b, p), L(a.a, endValue.a, p));
            });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Make(target, duration, () => { Vector3 a = target.localScale; return p => target.localScale = L(a, endValue, p); });

        // Turns localEulerAngles to endValue: Fast the shorter way round on each axis (starting from
        // the same angle written within 180 degrees of the end), FastBeyond360 the whole difference
        // (so a turn from 0 to 360 makes a full turn).
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make(target, duration, () =>
            {
                // This stub reads and writes local angles. DOTween's DORotate turns the world
                // rotation and leaves local angles to DOLocalRotate, so results differ whenever a
                // parent is rotated.
                Vector3 a = target.localEulerAngles, b = endValue;
                if (mode == RotateMode.Fast) a = new Vector3(b.x - Turn(b.x - a.x), b.y - Turn(b.y - a.y), b.z - Turn(b.z - a.z));
                return p => target.localEulerAngles = L(a, b, p);
            });

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            Make(target, duration, () =>
            {
                Vector2 a = target.sizeDelta;
                return p => target.sizeDelta = new Vector2(L(a.x, endValue.x, p), L(a.y, endValue.y, p));
            });

        public static void DOKill(this Component target, bool complete = false)
        {
            foreach (var t in DOTween.tweens.ToArray())
                if (t.target == target) DOTween.Stop(t, complete);
        }

        static Tweener Make(Component target, float duration, Func<Action<float>> begin) =>
            DOTween.Add(new Tweener(target, duration, begin));

        internal static Tweener Float(Component target, float duration, DOGetter<float> get, DOSetter<float> set, float endValue) =>
            Make(target, duration, () => { float a = get(); return p => set(L(a, endValue, p)); });

        static float Turn(float degrees) => (float)Math.IEEERemainder(degrees, 360);

        static float L(float a, float b, float p) => a + (b - a) * p;

        static Vector3 L(Vector3 a, Vector3 b, float p) => new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p));
    }

    public static class TweenSettingsExtensions
    {
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        // loops -1 repeats forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        // Unscaled time: the engine stand-in has a single game time, so this changes nothing.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t;
    }
}
