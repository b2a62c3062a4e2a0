// Stand-in for UniRx's Observable factories and operators (UniRx not present): plain operators over System.Reactive, time ones on Scheduler.MainThread (game time), frame ones on the engine loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>Which part of a frame a frame-counted operator runs in.</summary>
    public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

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
            for (var i = 0; i < count; i++) o.OnNext(start + i);
            o.OnCompleted();
            return Disposable.Empty;
        });

        // ---- time (game time, MainThread scheduler by default) ----
        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler = null) => Create<long>(o =>
            (scheduler ?? Scheduler.MainThread).Schedule(dueTime, () => { o.OnNext(0L); o.OnCompleted(); }));

        /// <summary>Sends 0 after dueTime, then 1, 2, ... each period after the previous one.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period, IScheduler scheduler = null) => Create<long>(o =>
        {
            var s = scheduler ?? Scheduler.MainThread;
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

        public static IObservable<long> Interval(TimeSpan period, IScheduler scheduler = null) => Timer(period, period, scheduler);

        /// <summary>Sends each notification dueTime later; errors pass at once.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler = null) => Create<T>(o =>
        {
            var s = scheduler ?? Scheduler.MainThread;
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
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler = null) => Create<T>(o =>
        {
            var s = scheduler ?? Scheduler.MainThread;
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
        public static IObservable<T> Take<T>(this IObservable<T> source, TimeSpan duration, IScheduler scheduler = null) => Create<T>(o =>
        {
            var timer = (scheduler ?? Scheduler.MainThread).Schedule(duration, o.OnCompleted);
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
        public static IObservable<T> Concat<T>(this IEnumerable<IObservable<T>> sources) => Rx.Concat(sources);
        public static IObservable<T> Concat<T>(this IObservable<IObservable<T>> sources) => Rx.Concat(sources);
        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds) =>
            Rx.Concat(new[] { first }.Concat(seconds));

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => MergeCore(sources);
        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => MergeCore(sources);
        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) =>
            MergeCore(new[] { first }.Concat(seconds));

        private static IObservable<T> MergeCore<T>(IEnumerable<IObservable<T>> sources) => Create<T>(o =>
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

        /// <summary>Once every source has completed, sends the last value of each (default when none).</summary>
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources) => WhenAllCore(sources);
        public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources) => WhenAllCore(sources.ToArray());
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

        public static IObservable<TR> Zip<T1, T2, TR>(this IObservable<T1> left, IObservable<T2> right, Func<T1, T2, TR> selector) => Rx.Zip(left, right, selector);
        public static IObservable<TR> CombineLatest<T1, T2, TR>(this IObservable<T1> left, IObservable<T2> right, Func<T1, T2, TR> selector) => Rx.CombineLatest(left, right, selector);
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => Rx.Switch(sources);
        public static IObservable<T> Amb<T>(this IObservable<T> first, IObservable<T> second) => Rx.Amb(first, second);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, value);

        // ---- projecting and filtering ----
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other) => Rx.SelectMany(source, _ => other);
        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> collectionSelector, Func<T, TC, TR> resultSelector) =>
            Rx.SelectMany(source, collectionSelector, resultSelector);

        /// <summary>When the source completes, continues with the observable made from its last value (completes when none).</summary>
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Create<TR>(o =>
        {
            var all = new CompositeDisposable();
            var has = false;
            var last = default(T);
            all.Add(source.Subscribe(new ActionObserver<T>(x => { has = true; last = x; }, o.OnError, () =>
            {
                if (has) all.Add(selector(last).Subscribe(o));
                else o.OnCompleted();
            })));
            return all;
        });

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);
        public static IObservable<T> IgnoreElements<T>(this IObservable<T> source) => Rx.IgnoreElements(source);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.SkipWhile(source, predicate);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> DistinctUntilChanged<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector) => Rx.DistinctUntilChanged(source, keySelector);
        public static IObservable<T> Scan<T>(this IObservable<T> source, Func<T, T, T> accumulator) => Rx.Scan(source, accumulator);
        public static IObservable<TA> Scan<T, TA>(this IObservable<T> source, TA seed, Func<TA, T, TA> accumulator) => Rx.Scan(source, seed, accumulator);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count) => Rx.Buffer(source, count);

        /// <summary>The first value, then completes; an error when the source ends empty.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => Rx.FirstOrDefaultAsync(source);
        /// <summary>The last value on completion; an error when the source ends empty.</summary>
        public static IObservable<T> Last<T>(this IObservable<T> source) => Rx.LastAsync(source);
        public static IObservable<T[]> ToArray<T>(this IObservable<T> source) => Rx.ToArray(source);
        public static IObservable<IList<T>> ToList<T>(this IObservable<T> source) => Rx.ToList(source);

        /// <summary>Runs onNext for each value; sends one Unit when the source completes.</summary>
        public static IObservable<Unit> ForEachAsync<T>(this IObservable<T> source, Action<T> onNext) =>
            Rx.Select(Rx.LastOrDefaultAsync(Rx.Do(source, onNext)), _ => Unit.Default);

        // ---- side effects ----
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) =>
            Rx.Do(source, onNext, onError, onCompleted);
        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);
        public static IObservable<T> DoOnTerminate<T>(this IObservable<T> source, Action onTerminate) =>
            Rx.Do(source, _ => { }, _ => onTerminate(), onTerminate);
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) =>
            Rx.Defer(() => { onSubscribe(); return source; });
        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) => Rx.Finally(source, finallyAction);

        /// <summary>Runs onCancel when the subscription is disposed before the source ended.</summary>
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel) => Create<T>(o =>
        {
            var ended = false;
            var sub = source.Subscribe(new ActionObserver<T>(o.OnNext,
                e => { ended = true; o.OnError(e); },
                () => { ended = true; o.OnCompleted(); }));
            return Disposable.Create(() =>
            {
                if (!ended) onCancel();
                sub.Dispose();
            });
        });

        // ---- errors and sharing ----
        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception => Rx.Catch(source, errorHandler);
        /// <summary>Turns an error into completion.</summary>
        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source) => Rx.Catch(source, (Exception _) => Rx.Empty<T>());
        /// <summary>Runs errorAction on an error of that type, then completes.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction)
            where TException : Exception => Rx.Catch(source, (TException e) => { errorAction(e); return Rx.Empty<T>(); });
        public static IObservable<T> Retry<T>(this IObservable<T> source) => Rx.Retry(source);
        public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount) => Rx.Retry(source, retryCount);
        public static IObservable<T> Repeat<T>(this IObservable<T> source) => Rx.Repeat(source);
        public static IObservable<T> Share<T>(this IObservable<T> source) => Rx.RefCount(Rx.Publish(source));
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
