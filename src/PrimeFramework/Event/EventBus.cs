using System;
using UniRx;

namespace PrimeFramework.Event
{
    /// <summary>
    /// A plain channel: every receiver gets each published value.
    /// </summary>
    public class EventBus<T>
    {
        private readonly Subject<T> _subject = new Subject<T>();

        public void Publish(T value) => _subject.OnNext(value);

        public IObservable<T> ReceiveAsObservable() => _subject;
    }
}
