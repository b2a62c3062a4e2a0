// Stand-in for DOTween's entry points and ease curves (DG.Tweening): tweens advance on EngineLoop.FrameStarted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only a subset of DOTween's Ease values exists in this stub, unlike DOTween, which also has
    /// curves such as OutQuart, OutBack and OutElastic. OutQuad and Unset both fall to the default
    /// branch of Eases.Evaluate.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, Flash }

    /// <summary>Creates tweens and sequences; they play on their own from the next frame.</summary>
    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

        internal static Tweener To(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new ValueTweener<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b) { target = target };

        internal static Tweener To(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var t = To(getter, setter, endValue, duration);
            t.target = target;
            return t;
        }

        /// <summary>Kills every tween whose target is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false) => TweenManager.Kill(t => Equals(t.target, targetOrId), complete);
        public static int KillAll(bool complete = false) => TweenManager.Kill(t => true, complete);
    }

    /// <summary>Holds the live top-level tweens; the engine loop advances them by Time.deltaTime (unscaled with SetUpdate(true)).</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> Tweens = new List<Tween>();

        static TweenManager()
        {
            EngineLoop.FrameStarted += Update;
            EngineLoop.Resetting += () => { foreach (var t in Tweens) t.active = false; Tweens.Clear(); };
        }

        internal static void Add(Tween t) => Tweens.Add(t);

        private static void Update()
        {
            foreach (var t in Tweens.ToArray())
                if (t.active && t.parent == null) t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            Tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        internal static int Kill(Func<Tween, bool> match, bool complete)
        {
            int n = 0;
            foreach (var t in Tweens.ToArray())
                if (t.active && t.parent == null && match(t)) { t.Kill(complete); n++; }
            return n;
        }
    }

    /// <summary>The ease curves: t in 0..1 to eased progress.</summary>
    internal static class Eases
    {
        internal static float Evaluate(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (1f - (float)Math.Cos(t * Math.PI)) / 2f;
                case Ease.InQuad: return In(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.Flash:
                    // Up and down between 0 and 1, once per flash; the overshoot gives the number of flashes.
                    float p = t * DOTween.defaultEaseOvershootOrAmplitude;
                    int k = (int)Math.Floor(p);
                    float f = p - k;
                    return k % 2 == 0 ? f : 1f - f;
                default: return Out(t, 2);
            }
        }

        private static float In(float t, int n) => (float)Math.Pow(t, n);
        private static float Out(float t, int n) => 1f - (float)Math.Pow(1f - t, n);
        private static float InOut(float t, int n) => t < 0.5f ? (float)Math.Pow(2, n - 1) * In(t, n) : 1f - (float)Math.Pow(2f - 2f * t, n) / 2f;
    }
}
