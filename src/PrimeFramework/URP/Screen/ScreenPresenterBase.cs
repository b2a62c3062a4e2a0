using System;
using PrimeFramework.URP.Window;
using UniRx;
using UnityEngine;

namespace PrimeFramework.URP.Screen
{
    /// <summary>
    /// A screen shown inside a window. It starts hidden unless <see cref="IsHideAtStartUp"/> is
    /// false; closing destroys it, and the last screen of a window to go raises the window's
    /// OnScreenAllDestroyed.
    /// </summary>
    public class ScreenPresenterBase : MonoBehaviour
    {
        private readonly Subject<Unit> _closed = new Subject<Unit>();
        private WindowPresenterBase _window;
        private bool _isClosing, _isDestroyed;

        /// <summary>Whether the screen is hidden when it wakes; the opener shows it.</summary>
        protected virtual bool IsHideAtStartUp => true;

        protected virtual void Awake()
        {
            _window = GetComponentInParent<WindowPresenterBase>();
            if (_window != null) _window.AddScreen(this);
            if (IsHideAtStartUp) gameObject.SetActive(false);
        }

        /// <summary>
        /// Cold: on subscribe the screen closes (is destroyed); emits once and completes when it is
        /// gone. Later subscriptions to a closing or closed screen wait for, or get, the same end.
        /// </summary>
        public IObservable<Unit> CloseAsObservable() => Observable.Defer(() =>
        {
            if (_isDestroyed) return Observable.ReturnUnit();
            if (!_isClosing)
            {
                _isClosing = true;
                Destroy(gameObject);
            }

            return _closed.Take(1);
        });

        protected virtual void OnDestroy()
        {
            _isDestroyed = true;
            _closed.OnNext(Unit.Default);
            _closed.OnCompleted();
            if (!ReferenceEquals(_window, null)) _window.RemoveScreen(this);
        }
    }
}
