using System;
using System.Collections.Generic;
using PrimeFramework.URP.Screen;
using UniRx;
using UnityEngine;

namespace PrimeFramework.URP.Window
{
    /// <summary>
    /// A window: opened by the Ui manager, it holds screens opened from prefabs; closing
    /// destroys it with its screens.
    /// </summary>
    public class WindowPresenterBase : ClosablePresenter
    {
        private readonly List<ScreenPresenterBase> _screens = new List<ScreenPresenterBase>();
        private readonly Subject<Unit> _opened = new Subject<Unit>();
        private bool _isOpening, _isOpened;

        public WindowEvent WindowEvent { get; } = new WindowEvent();

        protected virtual void Awake()
        {
        }

        /// <summary>Runs the OnOpen sequence once; a window is open when it has completed.</summary>
        internal void Open()
        {
            if (_isOpening) return;
            _isOpening = true;
            WindowEvent.WindowTrigger.Open.RunAsObservable(this, window => window)
                .Subscribe(_ =>
                {
                    _isOpened = true;
                    _opened.OnNext(Unit.Default);
                    _opened.OnCompleted();
                })
                .AddTo(this);
        }

        /// <summary>
        /// Cold: once the window is open, instantiates the screen prefab at path inside it, emits
        /// its presenter and completes.
        /// </summary>
        public IObservable<ScreenPresenterBase> OpenScreenAsObservable(string path) =>
            Observable.Defer(() => _isOpened ? Observable.ReturnUnit() : _opened.Take(1))
                .Select(_ =>
                {
                    var prefab = Resources.Load<GameObject>(path);
                    if (prefab == null) throw new ArgumentException($"No screen prefab at '{path}'.", nameof(path));
                    var screen = Instantiate(prefab, transform).GetComponent<ScreenPresenterBase>();
                    if (screen == null) throw new InvalidOperationException($"The prefab at '{path}' holds no screen presenter.");
                    return screen;
                });

        internal void AddScreen(ScreenPresenterBase screen)
        {
            if (!_screens.Contains(screen)) _screens.Add(screen);
        }

        internal void RemoveScreen(ScreenPresenterBase screen)
        {
            if (!_screens.Remove(screen) || _screens.Count > 0 || IsClosing || IsDestroyed) return;
            WindowEvent.WindowTrigger.OnScreenAllDestroyed.Publish(Unit.Default);
        }
    }
}
