// Stand-in for DOTween: real tweens, stepped each frame by the engine loop on scaled or unscaled time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        Linear,
        InOutSine
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool unscaled, from, started;
        internal Action onComplete;

        internal abstract void Setup();
        internal abstract void Render(float time);

        /// <summary>
        /// Start values are taken the first time the tween runs.
        /// </summary>
        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                Setup();
            }
            Render(time);
        }

        /// <summary>
        /// False once the tween has completed.
        /// </summary>
        internal bool Advance(float dt)
        {
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops)
            {
                Goto(duration);
                onComplete?.Invoke();
                return false;
            }
            int cycle = duration > 0 ? (int)(elapsed / duration) : 0;
            float local = elapsed - cycle * duration;
            Goto(loopType == LoopType.Yoyo && cycle % 2 == 1 ? duration - local : local);
            return true;
        }
    }

    public class Tweener : Tween
    {
        internal Action<bool> setup;
        internal Action<float> apply;

        internal override void Setup() => setup(from);

        internal override void Render(float time)
        {
            float k = duration > 0 ? time / duration : 1;
            apply(ease == Ease.Linear ? k : ease == Ease.InOutSine ? (1 - MathF.Cos(MathF.PI * k)) / 2 : k * (2 - k));
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            items.Add((atPosition, t));
            duration = MathF.Max(duration, atPosition + t.duration);
            return this;
        }

        internal override void Setup()
        {
        }

        internal override void Render(float time)
        {
            foreach (var (at, t) in items)
                if (time >= at)
                    t.Goto(MathF.Min(time - at, t.duration));
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            tweens.Add(s);
            return s;
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);

        public static int Kill(object target, bool complete = false) => tweens.RemoveAll(t => t.target == target);

        /// <summary>
        /// From() swaps the ends when the tween first runs: it goes from the given value to the current one.
        /// </summary>
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            Tweener t = new Tweener { target = target, duration = duration };
            t.setup = from =>
            {
                start = get();
                if (from)
                    (start, end) = (end, start);
            };
            t.apply = k => set(lerp(start, end, k));
            tweens.Add(t);
            return t;
        }

        /// <summary>
        /// A tween whose target is destroyed stops.
        /// </summary>
        internal static void Step(float scaled, float unscaled)
        {
            foreach (Tween t in tweens.ToArray())
                if (tweens.Contains(t) && (t.target is UnityEngine.Object o && !o || !t.Advance(t.unscaled ? unscaled : scaled)))
                    tweens.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            DOTween.Make(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration, (a, b, k) => a + (b - a) * k);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Make(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, Vector3.Lerp);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            DOTween.Make(t, () => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue), duration, Vector3.Lerp);

        /// <summary>
        /// Shakes the scale by punch, dying out, and ends where it began.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            DOTween.Make(t, () => t.localScale, v => t.localScale = v, punch, duration, (a, p, k) => a + p * (MathF.Sin(k * vibrato * MathF.PI) * (1 - k)));

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            DOTween.Make(g, () => g.color, c => g.color = c, endValue, duration, Color.Lerp);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>
        /// True runs the tween on unscaled time, so it plays while Time.timeScale is 0.
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T From<T>(this T t) where T : Tween
        {
            t.from = true;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween => t;
    }
}
