using System;
using UniRx;

namespace PrimeFramework.Utilities
{
    /// <summary>
    /// A command signal: every subscriber is told each time Done is called.
    /// </summary>
    public class Commander : IObservable<Unit>
    {
        private readonly Subject<Unit> _subject = new Subject<Unit>();

        public void Done() => _subject.OnNext(Unit.Default);

        public IDisposable Subscribe(IObserver<Unit> observer) => _subject.Subscribe(observer);
    }
}
