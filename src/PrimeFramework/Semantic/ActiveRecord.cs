using System;
using System.IO;
using UniRx;

namespace PrimeFramework.Semantic
{
    /// <summary>
    /// A record that loads and saves itself; the work runs when the returned stream is subscribed.
    /// </summary>
    public abstract class ActiveRecord<T> : IDisposable where T : ActiveRecord<T>
    {
        public IObservable<Unit> LoadAsObservable()
        {
            return Observable.Defer(() => Loading(reader => { }));
        }

        public IObservable<Unit> SaveAsObservable()
        {
            return Observable.Defer(() => Saving(writer => { }));
        }

        protected abstract IObservable<Unit> Saving(Action<BinaryWriter> action);

        protected abstract IObservable<Unit> Loading(Action<BinaryReader> action);

        /// <summary>
        /// Ties the record to an owner's lifetime; it holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
