// Stand-in for UniRx's uGUI and UnityEvent extensions (OnClickAsObservable, OnValueChangedAsObservable, AsObservable).
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        /// <summary>Emits on each onClick.</summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();

        /// <summary>Emits the current isOn first, then every change.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) =>
            new ListenerObservable<bool>(o =>
            {
                o.OnNext(toggle.isOn);
                return Listen(toggle.onValueChanged, o);
            });

        internal static Action Listen<T>(UnityEvent<T> e, IObserver<T> o)
        {
            UnityAction<T> h = o.OnNext;
            e.AddListener(h);
            return () => e.RemoveListener(h);
        }
    }

    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) =>
            new ListenerObservable<Unit>(o =>
            {
                UnityAction h = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(h);
                return () => unityEvent.RemoveListener(h);
            });

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) =>
            new ListenerObservable<T>(o => UnityUIComponentExtensions.Listen(unityEvent, o));
    }

    /// <summary>Each subscription attaches a listener; disposing it detaches.</summary>
    internal sealed class ListenerObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, Action> _attach;
        public ListenerObservable(Func<IObserver<T>, Action> attach) { _attach = attach; }

        public IDisposable Subscribe(IObserver<T> observer) => new Detach(_attach(observer));

        private sealed class Detach : IDisposable
        {
            private Action _detach;
            public Detach(Action detach) { _detach = detach; }
            public void Dispose() { var d = _detach; _detach = null; d?.Invoke(); }
        }
    }
}
