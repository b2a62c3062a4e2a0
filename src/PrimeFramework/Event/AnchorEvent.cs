using System;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Event
{
    /// <summary>
    /// One published value with the key of the channel it came through.
    /// </summary>
    public class Anchor<TKey, TValue>
    {
        public Anchor(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }
        public TValue Value { get; }
    }

    /// <summary>
    /// A channel keyed by its own value; every receiver gets each published value as an anchor.
    /// </summary>
    public class AnchorEvent<TKey, TValue>
    {
        private readonly Subject<Anchor<TKey, TValue>> _subject = new Subject<Anchor<TKey, TValue>>();

        public AnchorEvent(TKey key)
        {
            Key = key;
        }

        public TKey Key { get; }

        public IObservable<Anchor<TKey, TValue>> ReceiveAsObservable => _subject;

        /// <summary>
        /// Sends value to every receiver; with log the publish is also written to the log.
        /// </summary>
        public void Publish(TValue value, bool log = false)
        {
            if (log) Debug.Log($"[Event] {Key}: {value}");
            _subject.OnNext(new Anchor<TKey, TValue>(Key, value));
        }
    }
}
