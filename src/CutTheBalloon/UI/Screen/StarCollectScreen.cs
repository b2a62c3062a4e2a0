/*
 * Shows an offer screen with a video-ad collect button and a skip button, reporting the outcome as
 * an observable. Watching the ad closes the screen, emits one value and completes; skipping plays
 * the OK sound, closes the screen and completes without a value. Callers can tell the two apart
 * only by whether a value arrived.
 */
using System;
using CutTheBalloon.Audio;
using CutTheBalloon.UI.CustomButton;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.URP.Screen;
using PrimeFramework.URP.Ui;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CutTheBalloon.UI.Screen
{
    public class StarCollectScreen : ScreenPresenterBase
    {
        [SerializeField] private ButtonVideoAd _btnVideoAd;
        [SerializeField] private Button _btnSkip;

        protected override bool IsHideAtStartUp => false;

        /// <summary>
        /// The close runs after the ad button's stream fires, so the caller hears about a collect
        /// only once the screen has closed.
        /// </summary>
        private IObservable<Unit> OnClickCollectButtonAsObservable =>
            _btnVideoAd.OnClickVideoAdAsObservable.SelectMany(_ => CloseAsObservable());

        private IObservable<Unit> OnClickSkipButtonAsObservable =>
            _btnSkip.OnClickAsObservable()
                .Do(_ => this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK))
                .SelectMany(_ => CloseAsObservable());

        public static IObservable<Unit> ShowAsObservable()
        {
            return Observable.Create<Unit>(observer =>
            {
                var window = Container.BindToManager<Ui>().ScenePresenter.OpenWindow("Ui/Window/UsefulWindow");

                return window.OpenScreenAsObservable("Ui/Screen/StarCollectScreen")
                    .Select(screen => screen.GetComponent<StarCollectScreen>())
                    .Do(screen => screen.OnClickSkipButtonAsObservable.Subscribe(_ => observer.OnCompleted())
                        .AddTo(screen))
                    .Do(screen => screen.OnClickCollectButtonAsObservable.Do(_ => observer.OnNext(Unit.Default))
                        .Subscribe(_ => observer.OnCompleted()).AddTo(screen))
                    .Subscribe(_ => { }).AddTo(window);
            });
        }
    }
}
