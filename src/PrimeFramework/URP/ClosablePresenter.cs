using System;
using UniRx;
using UnityEngine;

namespace PrimeFramework.URP
{
    /// <summary>
    /// A presenter that closes by being destroyed: the base of windows and screens.
    /// </summary>
    public abstract class ClosablePresenter : MonoBehaviour
    {
        private readonly Subject<Unit> _closed = new Subject<Unit>();

        protected bool IsClosing { get; private set; }
        protected bool IsDestroyed { get; private set; }

        /// <summary>
        /// Cold: on subscribe the presenter closes (is destroyed); emits once and completes when it
        /// is gone. Later subscriptions to a closing or closed presenter wait for, or get, the same end.
        /// </summary>
        public IObservable<Unit> CloseAsObservable() => Observable.Defer(() =>
        {
            if (IsDestroyed) return Observable.ReturnUnit();
            if (!IsClosing)
            {
                IsClosing = true;
                Destroy(gameObject);
            }

            return _closed.Take(1);
        });

        protected virtual void OnDestroy()
        {
            IsDestroyed = true;
            _closed.OnNext(Unit.Default);
            _closed.OnCompleted();
        }
    }
}
