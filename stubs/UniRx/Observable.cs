// Stand-in for UniRx's Observable factories and operators (UniRx not present): plain operators over System.Reactive, time ones on Scheduler.MainThread (game time), frame ones on the engine loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>Which part of a frame a frame-counted operator runs in.</summary>
    public enum FrameCountType { Update, EndOfFrame }

    /// <summary>UniRx's factories and operators.</summary>
    public static class Observable
    {
        // ---- factories ----
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory) => Rx.Defer(observableFactory);
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);
        public static IObservable<Unit> ReturnUnit() => Rx.Return(Unit.Default);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>();
        public static IObservable<T> Never<T>() => Rx.Never<T>();
        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error);

        /// <summary>Sends start .. start+count-1 synchronously on subscribe.</summary>
        public static IObservable<int> Range(int start, int count) => Create<int>(o =>
        {
            // A negative count sends no values and just completes in this stub, unlike UniRx,
            // which throws ArgumentOutOfRangeException for a count below zero.
            for (var i = 0; i < count; i++) o.OnNext(start + i);
            o.OnCompleted();
            return Disposable.Empty;
        });

        // ---- time (game time, on Scheduler.MainThread) ----
        public static IObservable<long> Timer(TimeSpan dueTime) => Create<long>(o =>
            Scheduler.MainThread.Schedule(dueTime, () => { o.OnNext(0L); o.OnCompleted(); }));

        /// <summary>Sends 0 after dueTime, then 1, 2, ... each period after the previous one.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => Create<long>(o =>
        {
            var s = Scheduler.MainThread;
            var slot = new SerialDisposable();
            var n = 0L;
            Action tick = null;
            tick = () =>
            {
                o.OnNext(n++);
                slot.Disposable = s.Schedule(period, tick);
            };
            slot.Disposable = s.Schedule(dueTime, tick);
            return slot;
        });

        public static IObservable<long> Interval(TimeSpan period) => Timer(period, period);

        /// <summary>Sends each notification dueTime later; errors pass at once.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Create<T>(o =>
        {
            var s = Scheduler.MainThread;
            var all = new CompositeDisposable();
            void Later(Action action)
            {
                IDisposable pending = null;
                pending = s.Schedule(dueTime, () => { all.Remove(pending); action(); });
                all.Add(pending);
            }
            all.Add(source.Subscribe(new ActionObserver<T>(x => Later(() => o.OnNext(x)), o.OnError, () => Later(o.OnCompleted))));
            return all;
        });

        /// <summary>Sends a value, then drops values until dueTime has passed.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) => Create<T>(o =>
        {
            var s = Scheduler.MainThread;
            var gate = new SerialDisposable();
            var open = true;
            var sub = source.Subscribe(new ActionObserver<T>(x =>
            {
                if (!open) return;
                open = false;
                gate.Disposable = s.Schedule(dueTime, () => open = true);
                o.OnNext(x);
            }, o.OnError, o.OnCompleted));
            return new CompositeDisposable(gate, sub);
        });

        /// <summary>Passes values for duration, then completes.</summary>
        public static IObservable<T> Take<T>(this IObservable<T> source, TimeSpan duration) => Create<T>(o =>
        {
            var timer = Scheduler.MainThread.Schedule(duration, o.OnCompleted);
            return new CompositeDisposable(timer, source.Subscribe(o));
        });

        /// <summary>Subscribes to the source on the next main-thread tick.</summary>
        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source) => Create<T>(o =>
        {
            var slot = new SerialDisposable();
            slot.Disposable = Scheduler.MainThread.Schedule(() => slot.Disposable = source.Subscribe(o));
            return slot;
        });

        // ---- frames ----
        /// <summary>Sends 0, 1, 2, ... once a frame, from the next frame on.</summary>
        public static IObservable<long> EveryUpdate() => EveryCycle(FrameCountType.Update);
        /// <summary>Like EveryUpdate, at the end of each frame.</summary>
        public static IObservable<long> EveryLateUpdate() => EveryCycle(FrameCountType.EndOfFrame);

        private static IObservable<long> EveryCycle(FrameCountType type) => Create<long>(o =>
        {
            var n = 0L;
            return FrameHub.Add(type, () => { o.OnNext(n++); return true; });
        });

        /// <summary>Sends one Unit in the next frame (next engine Step), then completes.</summary>
        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) => Create<Unit>(o =>
            FrameHub.Add(frameCountType, () => { o.OnNext(Unit.Default); o.OnCompleted(); return false; }));

        // ---- combining ----
        public static IObservable<T> Concat<T>(params IObservable<T>[] sources) => Rx.Concat(sources.AsEnumerable());
        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds) =>
            Rx.Concat(new[] { first }.Concat(seconds));

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Create<T>(o =>
        {
            var all = new CompositeDisposable();
            var left = 1;
            Action done = () => { if (--left == 0) o.OnCompleted(); };
            foreach (var source in sources)
            {
                left++;
                all.Add(source.Subscribe(new ActionObserver<T>(o.OnNext, o.OnError, done)));
            }
            done();
            return all;
        });

        /// <summary>Once every source has completed, sends one Unit.</summary>
        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources) => Rx.Select(WhenAllCore(sources), _ => Unit.Default);
        public static IObservable<Unit> WhenAll(this IEnumerable<IObservable<Unit>> sources) => WhenAll(sources.ToArray());

        private static IObservable<T[]> WhenAllCore<T>(IObservable<T>[] sources) => Create<T[]>(o =>
        {
            var values = new T[sources.Length];
            var left = sources.Length;
            if (left == 0)
            {
                o.OnNext(values);
                o.OnCompleted();
                return Disposable.Empty;
            }
            var all = new CompositeDisposable();
            for (var i = 0; i < sources.Length; i++)
            {
                var index = i;
                all.Add(sources[i].Subscribe(new ActionObserver<T>(x => values[index] = x, o.OnError, () =>
                {
                    if (--left != 0) return;
                    o.OnNext(values);
                    o.OnCompleted();
                })));
            }
            return all;
        });

        // ---- projecting and filtering ----
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other) => Rx.SelectMany(source, _ => other);

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<TA> Scan<T, TA>(this IObservable<T> source, TA seed, Func<TA, T, TA> accumulator) => Rx.Scan(source, seed, accumulator);

        /// <summary>Runs onNext for each value; sends one Unit when the source completes.</summary>
        public static IObservable<Unit> ForEachAsync<T>(this IObservable<T> source, Action<T> onNext) =>
            Rx.Select(Rx.LastOrDefaultAsync(Rx.Do(source, onNext)), _ => Unit.Default);

        // ---- side effects ----
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) =>
            Rx.Defer(() => { onSubscribe(); return source; });

        // ---- errors and sharing ----
        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception => Rx.Catch(source, errorHandler);
        /// <summary>Turns an error into completion.</summary>
        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source) => Rx.Catch(source, (Exception _) => Rx.Empty<T>());
        /// <summary>Runs errorAction on an error of that type, then completes.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction)
            where TException : Exception => Rx.Catch(source, (TException e) => { errorAction(e); return Rx.Empty<T>(); });
    }

    /// <summary>Engine async operations as observables.</summary>
    public static class AsyncOperationExtensions
    {
        public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation) =>
            asyncOperation.AsAsyncOperationObservable();

        /// <summary>Sends the operation once it is done (at once when it already is), then completes.</summary>
        public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation) where T : AsyncOperation => Observable.Create<T>(o =>
        {
            if (asyncOperation.isDone)
            {
                o.OnNext(asyncOperation);
                o.OnCompleted();
                return Disposable.Empty;
            }
            Action<AsyncOperation> handler = _ => { o.OnNext(asyncOperation); o.OnCompleted(); };
            asyncOperation.completed += handler;
            return Disposable.Create(() => asyncOperation.completed -= handler);
        });
    }
}
