// Stand-in for UniRx's subjects, ReactiveProperty family and Subscribe overloads (UniRx not present).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    /// <summary>Observers kept as an array snapshot, so notifying survives (un)subscribing from handlers.</summary>
    internal sealed class ObserverList<T>
    {
        private IObserver<T>[] _items = Array.Empty<IObserver<T>>();
        public IObserver<T>[] Items => _items;

        public IDisposable Add(IObserver<T> observer)
        {
            var items = new IObserver<T>[_items.Length + 1];
            _items.CopyTo(items, 0);
            items[_items.Length] = observer;
            _items = items;
            return Disposable.Create(() =>
            {
                var i = Array.IndexOf(_items, observer);
                if (i < 0) return;
                var rest = new List<IObserver<T>>(_items);
                rest.RemoveAt(i);
                _items = rest.ToArray();
            });
        }

        /// <summary>Empties the list and returns what it held.</summary>
        public IObserver<T>[] Take()
        {
            var items = _items;
            _items = Array.Empty<IObserver<T>>();
            return items;
        }
    }

    /// <summary>Observer from delegates; it stops after the first OnError or OnCompleted.</summary>
    internal sealed class ActionObserver<T> : IObserver<T>
    {
        private readonly Action<T> _onNext;
        private readonly Action<Exception> _onError;
        private readonly Action _onCompleted;
        private bool _stopped;

        public ActionObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            _onNext = onNext;
            _onError = onError;
            _onCompleted = onCompleted;
        }

        public void OnNext(T value) { if (!_stopped) _onNext(value); }
        public void OnError(Exception error) { if (_stopped) return; _stopped = true; _onError(error); }
        public void OnCompleted() { if (_stopped) return; _stopped = true; _onCompleted(); }
    }

    /// <summary>UniRx's Subscribe overloads; an error with no handler is rethrown.</summary>
    public static class ObservableExtensions
    {
        private static readonly Action<Exception> Rethrow = e => ExceptionDispatchInfo.Capture(e).Throw();
        private static readonly Action Nop = () => { };

        public static IDisposable Subscribe<T>(this IObservable<T> source) =>
            source.Subscribe(new ActionObserver<T>(_ => { }, Rethrow, Nop));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(new ActionObserver<T>(onNext, Rethrow, Nop));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
            source.Subscribe(new ActionObserver<T>(onNext, onError, Nop));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) =>
            source.Subscribe(new ActionObserver<T>(onNext, Rethrow, onCompleted));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) =>
            source.Subscribe(new ActionObserver<T>(onNext, onError, onCompleted));
    }

    /// <summary>Hot multicast subject. After completion new observers get the end at once; after Dispose every call throws.</summary>
    public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        /// <summary>
        /// This stub takes no lock when observers are added, removed or taken, unlike UniRx's
        /// Subject, which guards changes to its observers with a lock.
        /// </summary>
        private readonly ObserverList<T> _observers = new ObserverList<T>();
        private bool _stopped, _disposed;
        private Exception _error;

        public void OnNext(T value)
        {
            ThrowIfDisposed();
            if (_stopped) return;
            foreach (var o in _observers.Items) o.OnNext(value);
        }

        public void OnError(Exception error)
        {
            ThrowIfDisposed();
            if (_stopped) return;
            _stopped = true;
            _error = error;
            foreach (var o in _observers.Take()) o.OnError(error);
        }

        public void OnCompleted()
        {
            ThrowIfDisposed();
            if (_stopped) return;
            _stopped = true;
            foreach (var o in _observers.Take()) o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            ThrowIfDisposed();
            if (!_stopped) return _observers.Add(observer);
            if (_error != null) observer.OnError(_error);
            else observer.OnCompleted();
            return Disposable.Empty;
        }

        public void Dispose()
        {
            _disposed = true;
            _observers.Take();
        }

        private void ThrowIfDisposed()
        {
            if (_disposed) throw new ObjectDisposedException(nameof(Subject<T>));
        }
    }

    /// <summary>A readable value whose changes can be observed.</summary>
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    /// <summary>
    /// A value that sends its current value to each new observer and every later change (only when
    /// different, unless forced). Dispose completes the observers.
    /// </summary>
    [Serializable]
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        private readonly ObserverList<T> _observers = new ObserverList<T>();
        private T _value;
        private bool _disposed;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { _value = initialValue; }

        protected virtual IEqualityComparer<T> EqualityComparer => EqualityComparer<T>.Default;

        public T Value
        {
            get => _value;
            set
            {
                if (!EqualityComparer.Equals(_value, value)) SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            _value = value;
            if (_disposed) return;
            foreach (var o in _observers.Items) o.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_disposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            observer.OnNext(_value);
            return _observers.Add(observer);
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            foreach (var o in _observers.Take()) o.OnCompleted();
        }

        public override string ToString() => _value == null ? "(null)" : _value.ToString();
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }

    /// <summary>
    /// The latest value of a source, sent to each new observer (once the source has sent one) and on
    /// every change; the source's end is passed on.
    /// </summary>
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        private readonly ObserverList<T> _observers = new ObserverList<T>();
        private readonly bool _distinct;
        private readonly IDisposable _source;
        private T _value;
        private bool _hasValue, _completed, _disposed;
        private Exception _error;

        public ReadOnlyReactiveProperty(IObservable<T> source, bool distinctUntilChanged = true)
        {
            _distinct = distinctUntilChanged;
            _source = source.Subscribe(new ActionObserver<T>(Set, OnSourceError, OnSourceCompleted));
        }

        public T Value => _value;

        private void Set(T value)
        {
            if (_distinct && _hasValue && EqualityComparer<T>.Default.Equals(_value, value)) return;
            _value = value;
            _hasValue = true;
            foreach (var o in _observers.Items) o.OnNext(value);
        }

        private void OnSourceError(Exception error)
        {
            _error = error;
            foreach (var o in _observers.Take()) o.OnError(error);
        }

        private void OnSourceCompleted()
        {
            _completed = true;
            foreach (var o in _observers.Take()) o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_disposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            if (_hasValue) observer.OnNext(_value);
            if (_error != null) observer.OnError(_error);
            else if (_completed) observer.OnCompleted();
            else return _observers.Add(observer);
            return Disposable.Empty;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _source?.Dispose();
            foreach (var o in _observers.Take()) o.OnCompleted();
        }

        public override string ToString() => _value == null ? "(null)" : _value.ToString();
    }

    /// <summary>Conversions to reactive properties.</summary>
    public static class ReactivePropertyExtensions
    {
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) =>
            new ReadOnlyReactiveProperty<T>(source);
    }
}
