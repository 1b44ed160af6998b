// Stand-in for DOTween (DG.Tweening), a small working replacement: tweens interpolate over game
// time, or real time after SetUpdate(true); the shortcuts the game calls, DOTween.To, sequences,
// eases, relative values, loops, auto-kill, callbacks, pause, restart and kill.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only four eases; DOTween offers many more, Linear among them.
    /// </summary>
    public enum Ease { Unset, OutQuad, OutCubic, InOutBack }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, autoKill = true, paused, killed, relative, started, complete;
        internal TweenCallback onPlay, onComplete;
        internal bool inSequence;

        internal float Full => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal void Advance(float dt)
        {
            if (paused || killed || complete) return;
            Goto(elapsed + dt);
        }

        internal void Goto(float t)
        {
            if (!started) { started = true; Begin(); onPlay?.Invoke(); }
            elapsed = Math.Min(t, Full);
            float local = duration <= 0 ? 1 : (elapsed >= Full && loops >= 0 ? duration : elapsed % duration);
            if (duration > 0 && elapsed >= Full && loops >= 0) local = duration;
            Apply(duration <= 0 ? 1 : local / duration);
            if (elapsed >= Full && !complete)
            {
                complete = true;
                onComplete?.Invoke();
                if (autoKill && !inSequence) killed = true;
            }
        }

        internal abstract void Begin();
        internal abstract void Apply(float fraction);

        internal static float Eval(Ease e, float t)
        {
            switch (e)
            {
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutBack:
                    const float c2 = 1.70158f * 1.525f;
                    return t < 0.5f ? (2 * t) * (2 * t) * ((c2 + 1) * 2 * t - c2) / 2
                        : ((2 * t - 2) * (2 * t - 2) * ((c2 + 1) * (t * 2 - 2) + c2) + 2) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        public void Kill() => killed = true;
        /// <summary>
        /// This stub has no delays, so includeDelay is ignored; a killed tween is revived and
        /// re-added here, whereas DOTween treats a killed tween as invalid.
        /// </summary>
        public void Restart(bool includeDelay = true)
        {
            killed = false; complete = false; paused = false;
            if (started) Apply(0);
            elapsed = 0;
            DOTween.Add(this);
        }
    }

    public class Tweener : Tween
    {
        readonly Action begin;
        readonly Action<float> apply;
        internal Tweener(float duration, Action begin, Action<float> apply) { this.duration = duration; this.begin = begin; this.apply = apply; }
        internal override void Begin() => begin();
        internal override void Apply(float f) => apply(Eval(ease, f));

        internal static Tweener Make<T>(DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            T start = default, to = end;
            Tweener tw = null;
            tw = new Tweener(duration, () => { start = get(); to = tw.relative ? add(start, end) : end; }, f => set(lerp(start, to, f)));
            DOTween.Add(tw);
            return tw;
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        internal readonly List<(float at, TweenCallback cb)> callbacks = new List<(float, TweenCallback)>();
        float lastLocal;
        int lastLoop;

        internal void Put(float at, Tween t)
        {
            t.inSequence = true;
            DOTween.Remove(t);
            items.Add((at, t));
            duration = Math.Max(duration, at + t.duration * Math.Max(t.loops, 1));
        }
        internal override void Begin() { lastLocal = -1; lastLoop = 0; }
        internal override void Apply(float fraction)
        {
            int loop = duration <= 0 || loops < 0 && elapsed < 0 ? 0 : (int)(elapsed / Math.Max(duration, 1e-6f));
            float local = fraction * duration;
            if (loop != lastLoop && elapsed < Full)
            {
                // A new loop: the remainder of the last one, then from the start.
                RunTo(duration);
                lastLocal = -1;
                lastLoop = loop;
                foreach (var (_, t) in items) { t.complete = false; }
            }
            RunTo(local);
        }
        void RunTo(float local)
        {
            foreach (var (at, t) in items)
                if (local >= at) t.Goto(local - at);
            foreach (var (at, cb) in callbacks)
                if (at > lastLocal && at <= local) cb();
            lastLocal = local;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        internal static void Add(Tween t) { if (!active.Contains(t)) active.Add(t); }
        internal static void Remove(Tween t) => active.Remove(t);
        public static void KillAll() => active.Clear();
        public static int ActiveCount => active.Count(t => !t.killed);

        /// <summary>Called by the player loop each frame.</summary>
        public static void Advance(float scaledDelta, float unscaledDelta)
        {
            foreach (var t in active.ToList()) t.Advance(t.unscaled ? unscaledDelta : scaledDelta);
            active.RemoveAll(t => t.killed);
        }

        public static Sequence Sequence() { var s = new Sequence(); Add(s); return s; }
        public static Tweener To(DOGetter<float> g, DOSetter<float> s, float end, float d) =>
            Tweener.Make(g, s, end, d, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
        public static Tweener To(DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d) =>
            Tweener.Make(g, s, end, d, Vector3.LerpUnclamped, (a, b) => a + b);
        public static Tweener To(DOGetter<Color> g, DOSetter<Color> s, Color end, float d) =>
            Tweener.Make(g, s, end, d, Color.LerpUnclamped, (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease e) where T : Tween { t.ease = e; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { t.autoKill = autoKill; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            if (t is Sequence s) foreach (var (_, c) in s.items) c.unscaled = isIndependentUpdate;
            return t;
        }
        public static T OnPlay<T>(this T t, TweenCallback cb) where T : Tween { t.onPlay = cb; return t; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onComplete = cb; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.paused = true; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Put(s.duration, t); return s; }
        public static Sequence Insert(this Sequence s, float at, Tween t) { s.Put(at, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback cb) { s.callbacks.Add((s.duration, cb)); return s; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 to, float d) => DOTween.To(() => t.position, v => t.position = v, to, d);
        public static Tweener DOMoveX(this Transform t, float to, float d) => DOTween.To(() => t.position.x, v => t.position = new Vector3(v, t.position.y, t.position.z), to, d);
        public static Tweener DOMoveY(this Transform t, float to, float d) => DOTween.To(() => t.position.y, v => t.position = new Vector3(t.position.x, v, t.position.z), to, d);
        public static Tweener DOMoveZ(this Transform t, float to, float d) => DOTween.To(() => t.position.z, v => t.position = new Vector3(t.position.x, t.position.y, v), to, d);
        public static Tweener DOScale(this Transform t, Vector3 to, float d) => DOTween.To(() => t.localScale, v => t.localScale = v, to, d);
        public static Tweener DOScale(this Transform t, float to, float d) => t.DOScale(Vector3.one * to, d);
        public static Tweener DOScaleZ(this Transform t, float to, float d) => DOTween.To(() => t.localScale.z, v => t.localScale = new Vector3(t.localScale.x, t.localScale.y, v), to, d);
        /// <summary>
        /// This stub ignores snapping; in DOTween, true rounds the values to whole numbers.
        /// </summary>
        public static Tweener DOAnchorPosX(this RectTransform t, float to, float d, bool snapping = false) =>
            DOTween.To(() => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), to, d);
        public static Tweener DOColor(this Graphic g, Color to, float d) => DOTween.To(() => g.color, v => g.color = v, to, d);
        public static Tweener DOColor(this Material m, Color to, float d) => DOTween.To(() => m.color, v => m.color = v, to, d);
    }
}
