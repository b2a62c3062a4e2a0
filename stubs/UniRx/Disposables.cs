// Stand-in for UniRx's Unit, disposables, AddTo and main-thread scheduler (UniRx not present); the scheduler runs on game time from the engine loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    /// <summary>The value of a notification that carries nothing.</summary>
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    /// <summary>Factory of plain disposables.</summary>
    public static class Disposable
    {
        public static readonly IDisposable Empty = new ActionDisposable(null);
        public static IDisposable Create(Action disposeAction) => new ActionDisposable(disposeAction);

        private sealed class ActionDisposable : IDisposable
        {
            private Action _action;
            public ActionDisposable(Action action) { _action = action; }
            public void Dispose() { var a = _action; _action = null; a?.Invoke(); }
        }
    }

    /// <summary>Disposes its members together; members added after disposal are disposed at once.</summary>
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();

        public CompositeDisposable() { }
        public CompositeDisposable(params IDisposable[] disposables) { _items.AddRange(disposables); }

        private bool _disposed;
        public int Count => _items.Count;
        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            if (_disposed) item?.Dispose();
            else _items.Add(item);
        }

        /// <summary>Removes and disposes the item.</summary>
        public bool Remove(IDisposable item)
        {
            if (!_items.Remove(item)) return false;
            item?.Dispose();
            return true;
        }

        public void Clear()
        {
            var items = _items.ToArray();
            _items.Clear();
            foreach (var d in items) d?.Dispose();
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) => _items.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => _items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Holds one disposable; setting another disposes the previous one.</summary>
    public sealed class SerialDisposable : IDisposable
    {
        private IDisposable _current;
        public bool IsDisposed { get; private set; }

        public IDisposable Disposable
        {
            get => _current;
            set
            {
                if (IsDisposed) { value?.Dispose(); return; }
                var old = _current;
                _current = value;
                old?.Dispose();
            }
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            var old = _current;
            _current = null;
            old?.Dispose();
        }
    }

    /// <summary>Holds one disposable that may be set only once.</summary>
    public sealed class SingleAssignmentDisposable : IDisposable
    {
        private IDisposable _current;
        private bool _set;
        public bool IsDisposed { get; private set; }

        public IDisposable Disposable
        {
            get => _current;
            set
            {
                if (_set) throw new InvalidOperationException("Disposable is already assigned.");
                _set = true;
                if (IsDisposed) value?.Dispose();
                else _current = value;
            }
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            _current?.Dispose();
            _current = null;
        }
    }

    /// <summary>Ties a subscription's life to a collection or to a GameObject.</summary>
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes when the GameObject is destroyed, or at once when it already is.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }
    }

    /// <summary>Runs actions now or later.</summary>
    public interface IScheduler
    {
        IDisposable Schedule(Action action);
        IDisposable Schedule(TimeSpan dueTime, Action action);
    }

    /// <summary>The schedulers; MainThread runs on game time (Time.time), a frame after scheduling at the earliest.</summary>
    public static class Scheduler
    {
        public static readonly IScheduler MainThread = new MainThreadScheduler();

        private sealed class MainThreadScheduler : IScheduler
        {
            public IDisposable Schedule(Action action) =>
                FrameHub.Add(FrameCountType.Update, () => { action(); return false; });

            public IDisposable Schedule(TimeSpan dueTime, Action action)
            {
                var start = Time.time;
                var seconds = (float)dueTime.TotalSeconds;
                return FrameHub.Add(FrameCountType.Update, () =>
                {
                    // A small tolerance keeps float sums of frame times from missing the due frame.
                    if (Time.time - start < seconds - 1e-4f) return true;
                    action();
                    return false;
                });
            }
        }
    }

    /// <summary>
    /// Per-frame jobs run by the engine loop: Update jobs at FrameStarted, EndOfFrame jobs at FrameEnded.
    /// A job first runs in the frame after it was added and runs each frame until it returns false or
    /// is disposed. Errors are logged, as the engine logs a failed coroutine.
    /// </summary>
    internal static class FrameHub
    {
        private sealed class Job : IDisposable
        {
            public Func<bool> Step;
            public int Frame;
            public bool Dead;
            public void Dispose() => Dead = true;
        }

        private static readonly List<Job>[] Jobs = { new List<Job>(), new List<Job>() };

        static FrameHub()
        {
            EngineLoop.FrameStarted += () => Run(Jobs[(int)FrameCountType.Update]);
            EngineLoop.FrameEnded += () => Run(Jobs[(int)FrameCountType.EndOfFrame]);
            EngineLoop.Resetting += () =>
            {
                foreach (var list in Jobs)
                {
                    list.ForEach(j => j.Dead = true);
                    list.Clear();
                }
            };
        }

        internal static IDisposable Add(FrameCountType type, Func<bool> step)
        {
            var job = new Job { Step = step, Frame = Time.frameCount };
            Jobs[(int)type].Add(job);
            return job;
        }

        private static void Run(List<Job> list)
        {
            var count = list.Count;
            for (var i = 0; i < count && i < list.Count; i++)
            {
                var job = list[i];
                if (job.Dead || job.Frame >= Time.frameCount) continue;
                try
                {
                    if (!job.Step()) job.Dead = true;
                }
                catch (Exception e)
                {
                    job.Dead = true;
                    Debug.LogException(e);
                }
            }
            list.RemoveAll(j => j.Dead);
        }
    }
}
