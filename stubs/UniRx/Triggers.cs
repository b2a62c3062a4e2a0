// Stand-in for UniRx.Triggers (UniRx not present): components whose engine messages feed observables.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>Sends on each Update message (so not while inactive); completes on destroy.</summary>
    public class ObservableUpdateTrigger : MonoBehaviour
    {
        private Subject<Unit> _update;

        private void Update() => _update?.OnNext(Unit.Default);
        private void OnDestroy() => _update?.OnCompleted();

        public IObservable<Unit> UpdateAsObservable() => _update ?? (_update = new Subject<Unit>());
    }

    /// <summary>Sends the other collider on 2D trigger enter and exit; completes on destroy.</summary>
    public class ObservableTrigger2DTrigger : MonoBehaviour
    {
        private Subject<Collider2D> _enter, _exit;

        private void OnTriggerEnter2D(Collider2D other) => _enter?.OnNext(other);
        private void OnTriggerExit2D(Collider2D other) => _exit?.OnNext(other);

        private void OnDestroy()
        {
            _enter?.OnCompleted();
            _exit?.OnCompleted();
        }

        public IObservable<Collider2D> OnTriggerEnter2DAsObservable() => _enter ?? (_enter = new Subject<Collider2D>());
        public IObservable<Collider2D> OnTriggerExit2DAsObservable() => _exit ?? (_exit = new Subject<Collider2D>());
    }

    /// <summary>On destroy, disposes what was added to it.</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        private bool _calledDestroy;
        private CompositeDisposable _disposables;

        private void OnDestroy()
        {
            if (_calledDestroy) return;
            _calledDestroy = true;
            _disposables?.Dispose();
        }

        /// <summary>Disposes the item on destroy, or at once when already destroyed.</summary>
        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (_calledDestroy) disposable.Dispose();
            else (_disposables ?? (_disposables = new CompositeDisposable())).Add(disposable);
        }
    }

    /// <summary>Trigger observables on a component's GameObject (the trigger is added when missing).</summary>
    public static class ObservableTriggerExtensions
    {
        private static T GetOrAdd<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        private static bool Gone(Component component) => component == null || component.gameObject == null;

        public static IObservable<Unit> UpdateAsObservable(this Component component) =>
            Gone(component) ? Observable.Empty<Unit>() : GetOrAdd<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();

        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component) =>
            Gone(component) ? Observable.Empty<Collider2D>() : GetOrAdd<ObservableTrigger2DTrigger>(component.gameObject).OnTriggerEnter2DAsObservable();

        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this Component component) =>
            Gone(component) ? Observable.Empty<Collider2D>() : GetOrAdd<ObservableTrigger2DTrigger>(component.gameObject).OnTriggerExit2DAsObservable();
    }
}
