using PrimeFramework.URP.Window;
using UnityEngine;

namespace PrimeFramework.URP.Screen
{
    /// <summary>
    /// A screen shown inside a window. It starts hidden unless <see cref="IsHideAtStartUp"/> is
    /// false; closing destroys it, and the last screen of a window to go raises the window's
    /// OnScreenAllDestroyed.
    /// </summary>
    public class ScreenPresenterBase : ClosablePresenter
    {
        private WindowPresenterBase _window;

        /// <summary>Whether the screen is hidden when it wakes; the opener shows it.</summary>
        protected virtual bool IsHideAtStartUp => true;

        protected virtual void Awake()
        {
            _window = GetComponentInParent<WindowPresenterBase>();
            if (_window != null) _window.AddScreen(this);
            if (IsHideAtStartUp) gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (!ReferenceEquals(_window, null)) _window.RemoveScreen(this);
        }
    }
}
