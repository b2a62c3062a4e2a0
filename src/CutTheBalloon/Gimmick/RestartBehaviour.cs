/*
 * Watches for restart and cut events during a stage. A restart event calls the serialized
 * GameSequence's Restart. Each cut event cancels any running countdown and starts a new one: a
 * seven-second wait, then the HUD countdown, then a failure event. Result completion, game-over
 * completion and the scene flow's pre-load signal all cancel the countdown and close a TextHUD if
 * one is found.
 */
using System;
using CutTheBalloon.Event;
using CutTheBalloon.Stage;
using CutTheBalloon.UI.Screen;
using PrimeFramework.DI;
using PrimeFramework.Event;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.URP.HUD;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Gimmick
{
    public class RestartBehaviour : MonoBehaviour
    {
        [SerializeField] GameSequence _gameSequence;

        /// <summary>
        /// Holds the countdown of the latest cut. It is null when no countdown is running.
        /// </summary>
        IDisposable _countDownDisposable;

        void Start()
        {
            GameEvent.RestartEvent.ReceiveAsObservable
                .Where(anchor => anchor.Key == GameEvent.EventEnum.Restart)
                .Subscribe(_ =>
                {
                    _gameSequence.Restart();
                }).AddTo(this);

            GameEvent.Cut.ReceiveAsObservable
                .Where(anchor => anchor.Key == GameEvent.EventEnum.Cut)
                .Subscribe(anchor =>
                {
                    // Cancelling first means a new cut restarts the timer instead of running two
                    // countdowns at once.
                    Dispose();
                    _countDownDisposable = CountDownAsObservable().Subscribe();

                }).AddTo(this);

            _gameSequence.ResultState.Complete.AsObservable.Subscribe(_ => Dispose());
            _gameSequence.GameOverState.Complete.AsObservable.Subscribe(_ => Dispose());
            this.GetManager<SceneFlow>().NavigationService.LoadBefore.AsObservable.Subscribe(_ => Dispose()).AddTo(this);
        }

        /// <summary>
        /// The failure event is published only when the wait and the HUD countdown both complete.
        /// Disposing the subscription earlier therefore stops the failure.
        /// </summary>
        static IObservable<Unit> CountDownAsObservable(int count = 3)
        {
            return Observable.Timer(TimeSpan.FromSeconds(7))
                .AsUnitObservable()
                .Concat(UI.Screen.HUD.ShowCountDownAsObservable(count))
                .DoOnCompleted(() =>
                {
                    GameEvent.FailureEvent.Publish(null, true);
                });
        }

        void Dispose()
        {
            // Returns early when no countdown is running, so the HUD is only closed when a
            // countdown was actually cancelled.
            if (_countDownDisposable == null) return;

            _countDownDisposable.Dispose();
            _countDownDisposable = null;

            var hud = FindObjectOfType<TextHUD>();
            if (hud == null) return;

            hud.CloseAsObservable().Subscribe();
        }
    }
}
