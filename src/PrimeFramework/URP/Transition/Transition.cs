using System;
using DG.Tweening;
using PrimeFramework.DI;
using UniRx;
using UnityEngine;

namespace PrimeFramework.URP.Transition
{
    /// <summary>
    /// Scene transition effects.
    /// </summary>
    public class Transition : BaseManager
    {
        /// <summary>
        /// Instantiates the fade canvas prefab (holding a CanvasGroup) under this manager, so it
        /// stays across scenes.
        /// </summary>
        public Fader Open(string prefabPath)
        {
            var canvas = Instantiate(Resources.Load<GameObject>(prefabPath), transform);
            return new Fader(canvas.GetComponent<CanvasGroup>());
        }
    }

    /// <summary>
    /// Fades a canvas group: FadeIn covers the screen, FadeOut uncovers it.
    /// </summary>
    public class Fader
    {
        private readonly CanvasGroup _group;

        public Fader(CanvasGroup group)
        {
            _group = group;
        }

        public IObservable<Unit> FadeIn(float seconds) => FadeAsObservable(1f, seconds);

        public IObservable<Unit> FadeOut(float seconds) => FadeAsObservable(0f, seconds);

        /// <summary>
        /// Emits once the alpha is reached; disposing stops the fade.
        /// </summary>
        private IObservable<Unit> FadeAsObservable(float alpha, float seconds) => Observable.Create<Unit>(observer =>
        {
            var tween = _group.DOFade(alpha, seconds).OnComplete(() =>
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            });
            return Disposable.Create(() => tween.Kill());
        });
    }
}
