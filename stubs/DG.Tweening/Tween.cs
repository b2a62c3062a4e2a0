// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening): timelines advanced by the engine loop.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>A timeline of one cycle (duration) repeated loops times (-1: endless), after an optional delay.</summary>
    public abstract class Tween
    {
        public TweenCallback onComplete, onStart, onUpdate, onStepComplete, onKill;
        public object target;
        internal float duration, delay, delayLeft;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool isRelative, isIndependentUpdate, autoKill = true;
        internal bool active = true, playing = true, started, complete;
        internal Sequence parent;
        internal double elapsed;
        private int _loop = -1;
        private float _pos;

        protected Tween() { TweenManager.Add(this); }

        internal int Loops => parent != null && loops < 0 ? 1 : loops;
        internal double FullDuration => Loops < 0 ? double.PositiveInfinity : (double)duration * Loops;

        protected virtual void Startup() { }
        /// <summary>Shows the cycle at position to (0..duration); fresh: the cycle starts over.</summary>
        internal abstract void Render(float to, bool fresh, int loop);

        /// <summary>Engine-loop advance of a top-level tween.</summary>
        internal void Advance(float dt)
        {
            if (!playing) return;
            if (target is UnityEngine.Object o && o == null) { Kill(); return; }
            if (delayLeft > 0) { delayLeft -= dt; if (delayLeft > 0) return; dt = -delayLeft; delayLeft = 0; }
            Goto(elapsed + dt);
        }

        /// <summary>Moves to time t on the whole timeline, running every cycle crossed and the callbacks.</summary>
        internal void Goto(double t)
        {
            if (!started) { started = true; Startup(); onStart?.Invoke(); }
            double full = FullDuration;
            bool done = t >= full - 1e-5;
            if (done) t = full;
            if (t < 0) t = 0;
            int loop; float pos;
            if (done) { loop = Math.Max(Loops - 1, 0); pos = duration; }
            else if (duration <= 0) { loop = 0; pos = 0; }
            else { loop = (int)Math.Floor(t / duration); pos = (float)(t - (double)loop * duration); }
            if (t >= elapsed || _loop < 0)
            {
                int cur = Math.Max(_loop, 0); bool fresh = _loop < 0;
                for (; cur < loop; cur++, fresh = true) { RenderCycle(duration, fresh, cur); onStepComplete?.Invoke(); }
                RenderCycle(pos, fresh, loop);
            }
            else { complete = false; RenderCycle(pos, loop != _loop, loop); }
            _loop = loop; _pos = pos; elapsed = t;
            onUpdate?.Invoke();
            if (done && !complete)
            {
                complete = true;
                onStepComplete?.Invoke();
                if (parent == null) playing = false;
                onComplete?.Invoke();
                if (autoKill && parent == null) Kill();
            }
        }

        private void RenderCycle(float pos, bool fresh, int loop)
        {
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            Render(back ? duration - pos : pos, fresh && !back, loop);
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            if (!active) return;
            active = playing = false;
            KillChildren();
            onKill?.Invoke();
        }

        internal virtual void KillChildren() { }

        /// <summary>Goes to the end (no effect with endless loops).</summary>
        public void Complete()
        {
            if (active && Loops >= 0 && !complete) { delayLeft = 0; Goto(FullDuration); }
        }

        /// <summary>Back to the start and plays; changeDelayTo &gt;= 0 replaces the delay.</summary>
        public void Restart(bool includeDelay = true, float changeDelayTo = -1)
        {
            if (!active) return;
            if (changeDelayTo >= 0) delay = changeDelayTo;
            delayLeft = includeDelay ? delay : 0;
            if (started) Goto(0);
            complete = false; playing = true;
        }

        public bool IsActive() => active;
        public bool IsPlaying() => active && playing;
        public bool IsComplete() => complete;
        public float Duration(bool includeLoops = true) => includeLoops ? (float)FullDuration : duration;
    }

    public abstract class Tweener : Tween { }

    /// <summary>Tweens one value from its start (read at startup) to an end value.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _get;
        private readonly DOSetter<T> _set;
        private readonly Func<T, T, float, T> _lerp;
        private readonly Func<T, T, T> _add;
        private T _start, _end;

        internal ValueTweener(DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            _get = get; _set = set; _end = end; _lerp = lerp; _add = add;
            this.duration = duration; ease = DOTween.defaultEaseType;
        }

        protected override void Startup()
        {
            _start = _get();
            if (isRelative) _end = _add(_start, _end);
        }

        internal override void Render(float to, bool fresh, int loop)
        {
            if (target is UnityEngine.Object o && o == null) return;
            float e = Eases.Evaluate(ease, duration <= 0 ? 1f : to / duration);
            if (loopType == LoopType.Incremental) e += loop;
            _set(_lerp(_start, _end, e));
        }
    }

    /// <summary>Tweens and callbacks placed on one timeline; its ease (default Linear) bends the whole timeline.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item { public float at; public Tween tween; public TweenCallback callback; }
        private readonly List<Item> _items = new List<Item>();
        private float _lastAt, _cursor = -1;

        internal Sequence() { ease = Ease.Linear; }

        private bool Adopt(Tween t)
        {
            if (t == null || !t.active || t.parent != null) return false;
            t.parent = this; t.playing = false;
            return true;
        }

        private Sequence Place(float at, Tween t, TweenCallback cb)
        {
            int k = _items.FindLastIndex(i => i.at <= at) + 1;
            _items.Insert(k, new Item { at = at, tween = t, callback = cb });
            // The placed tween's own delay plays no part in its position or in the sequence
            // length. Its delay is never used later either, because the sequence drives it through
            // Goto. DOTween instead adds a nested tween's delay to its insert position.
            duration = Math.Max(duration, at + (t == null ? 0 : (float)t.FullDuration));
            return this;
        }

        public Sequence Append(Tween t) { if (Adopt(t)) { _lastAt = duration; Place(duration, t, null); } return this; }
        public Sequence Join(Tween t) => Adopt(t) ? Place(_lastAt, t, null) : this;
        public Sequence Insert(float atPosition, Tween t) { if (Adopt(t)) { _lastAt = atPosition; Place(atPosition, t, null); } return this; }
        public Sequence Prepend(Tween t)
        {
            if (!Adopt(t)) return this;
            PrependInterval((float)t.FullDuration); _lastAt = 0;
            return Place(0, t, null);
        }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence PrependInterval(float interval) { foreach (var i in _items) i.at += interval; duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) => Place(duration, null, callback);
        public Sequence InsertCallback(float atPosition, TweenCallback callback) => Place(atPosition, null, callback);

        internal override void Render(float to, bool fresh, int loop)
        {
            float t = duration <= 0 ? to : Eases.Evaluate(ease, to / duration) * duration;
            if (fresh) { if (_cursor > 0) Pass(_cursor, 0); _cursor = -1; }
            Pass(_cursor, t);
            _cursor = t;
        }

        /// <summary>Shows the nested tweens crossed from a to b (the latest placed last); callbacks fire going forward.</summary>
        private void Pass(float a, float b)
        {
            bool fwd = b >= a;
            float lo = Math.Min(a, b), hi = Math.Max(a, b);
            var items = _items.ToArray();
            for (int k = 0; k < items.Length; k++)
            {
                var i = items[fwd ? k : items.Length - 1 - k];
                if (!active) return;
                if (i.callback != null) { if (fwd && i.at > a && i.at <= b) i.callback(); continue; }
                float end = i.at + (float)i.tween.FullDuration;
                if (end < lo || i.at > hi) continue;
                i.tween.Goto(Math.Min(Math.Max(b - i.at, 0), end - i.at));
            }
        }

        internal override void KillChildren()
        {
            foreach (var i in _items) if (i.tween != null) i.tween.active = false;
        }
    }
}
