using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace PrimeFramework.Procedure
{
    /// <summary>
    /// A step of a sequence: a run calls every receiver with the argument and waits until all of
    /// their observables have completed.
    /// </summary>
    public class Phase<T>
    {
        private readonly List<Func<T, IObservable<Unit>>> _receivers = new List<Func<T, IObservable<Unit>>>();

        /// <summary>
        /// Adds a receiver; disposing the result removes it.
        /// </summary>
        public IDisposable Recieve(Func<T, IObservable<Unit>> receiver)
        {
            Func<T, IObservable<Unit>> entry = argument => receiver(argument);
            _receivers.Add(entry);
            return Disposable.Create(() => _receivers.Remove(entry));
        }

        internal IObservable<Unit> RunAsObservable(T argument) =>
            Observable.Defer(() => Observable.WhenAll(_receivers.ToArray().Select(receiver => receiver(argument))));
    }

    /// <summary>
    /// A notification of a sequence or a service.
    /// </summary>
    public class Notice<T>
    {
        private readonly Subject<T> _subject = new Subject<T>();

        public IObservable<T> AsObservable => _subject;

        internal void Raise(T value) => _subject.OnNext(value);
    }

    /// <summary>
    /// A sequence run without knowing its types (a state machine's states).
    /// </summary>
    public interface ISequence
    {
        IObservable<Unit> RunAsObservable(object argument, Func<object, object> selector);
    }

    /// <summary>
    /// The parts of a sequence others hook into.
    /// </summary>
    public interface IReadOnlySequence<TIn, TOut>
    {
        Phase<TIn> Before { get; }
        Phase<TIn> Do { get; }
        Phase<TIn> After { get; }
        Notice<TOut> DoAfter { get; }
        Notice<TOut> Complete { get; }
        Notice<TOut> Finaly { get; }
    }

    /// <summary>
    /// Runs Before, Do and After in order, each waiting for all of its receivers; DoAfter follows
    /// Do, Complete follows After, Finaly comes last on completion, error or cancellation.
    /// </summary>
    public class Sequence<TIn, TOut> : IReadOnlySequence<TIn, TOut>, ISequence
    {
        public Phase<TIn> Before { get; } = new Phase<TIn>();
        public Phase<TIn> Do { get; } = new Phase<TIn>();
        public Phase<TIn> After { get; } = new Phase<TIn>();
        public Notice<TOut> DoAfter { get; } = new Notice<TOut>();
        public Notice<TOut> Complete { get; } = new Notice<TOut>();
        public Notice<TOut> Finaly { get; } = new Notice<TOut>();

        /// <summary>
        /// A cold run: the notices carry selector(argument); it emits once when complete.
        /// Disposing it before the end cancels it.
        /// </summary>
        public IObservable<Unit> RunAsObservable(TIn argument, Func<TIn, TOut> selector) => Observable.Create<Unit>(observer =>
        {
            var result = selector(argument);
            var ended = false;
            var subscription = new SingleAssignmentDisposable();
            Action end = () =>
            {
                if (ended) return;
                ended = true;
                Finaly.Raise(result);
            };
            subscription.Disposable = Before.RunAsObservable(argument)
                .Concat(Do.RunAsObservable(argument),
                    Observable.Defer(() =>
                    {
                        DoAfter.Raise(result);
                        return After.RunAsObservable(argument);
                    }))
                .Subscribe(_ => { }, error =>
                {
                    end();
                    observer.OnError(error);
                }, () =>
                {
                    if (ended) return;
                    ended = true;
                    Complete.Raise(result);
                    Finaly.Raise(result);
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                });
            return Disposable.Create(() =>
            {
                subscription.Dispose();
                end();
            });
        });

        IObservable<Unit> ISequence.RunAsObservable(object argument, Func<object, object> selector) =>
            RunAsObservable((TIn)argument, input => (TOut)selector(input));
    }
}
