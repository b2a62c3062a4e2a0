/*
 * Shows short-lived text overlays in a HUD window and reports through a cold observable when they
 * are done. Each subscription opens the window, loads the TextHUD screen, then runs either a fixed
 * timer or a per-second countdown. Only after that is the screen's close stream awaited; when it
 * emits, the caller gets one value plus completion and the window is closed.
 */
using System;
using PrimeFramework.DI;
using PrimeFramework.URP.HUD;
using PrimeFramework.URP.Ui;
using UniRx;

namespace CutTheBalloon.UI.Screen
{
    public static class HUD
    {
        public struct TextMessage
        {
            public readonly string Text;

            public TextMessage(string text)
            {
                Text = text;
            }
        }

        /// <summary>
        /// time is in seconds; with the default 3.0 the text stays for three seconds before the
        /// close stream is subscribed.
        /// </summary>
        public static IObservable<Unit> ShowAsObservable(TextMessage message, float time = 3.0f)
        {
            return Observable.Create<Unit>(observer =>
            {
                var window = Container.BindToManager<Ui>().ScenePresenter.OpenWindow("UI/Window/HUDWindow");

                // The inner subscription is what Create returns, so disposing the caller's
                // subscription early also stops the timer and close chain.
                return window.OpenScreenAsObservable("UI/Screen/HUD/TextHUD")
                    .Select(screen => screen.GetComponent<TextHUD>())
                    .Do(hud =>
                    {
                        hud.gameObject.SetActive(true);
                        hud.TextProperty.SetValueAndForceNotify(message.Text);
                    })
                    .SelectMany(hud => Observable.Concat(
                        Observable.Timer(TimeSpan.FromSeconds(time)).AsUnitObservable(),
                        hud.CloseAsObservable().Do(_ =>
                        {
                            // The caller is notified before the window close is started.
                            observer.OnNext(Unit.Default);
                            observer.OnCompleted();
                            window.CloseAsObservable().Subscribe();
                        })))
                    .Subscribe();
            });
        }

        /// <summary>
        /// Trace with count 3: ticks at 0, 1, 2 and 3 seconds give 3, 2, 1, 0; each is written to
        /// the text before TakeWhile ends at 0, and the #,### format writes 0 as an empty string,
        /// so the text clears on the last tick.
        /// </summary>
        public static IObservable<Unit> ShowCountDownAsObservable(int count = 3)
        {
            return Observable.Create<Unit>(observer =>
            {
                var window = Container.BindToManager<Ui>().ScenePresenter.OpenWindow("UI/Window/HUDWindow");

                return window.OpenScreenAsObservable("UI/Screen/HUD/TextHUD")
                    .Select(screen => screen.GetComponent<TextHUD>())
                    .Do(hud =>
                    {
                        hud.gameObject.SetActive(true);
                        // The first timer tick fires at zero seconds and writes this same value
                        // again.
                        hud.TextProperty.SetValueAndForceNotify($"{count:#,###}");
                    })
                    .SelectMany(hud => Observable.Concat(
                        Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1)).Select(x => count - (int) x)
                            .Do(x => hud.TextProperty.SetValueAndForceNotify($"{x:#,###}")).TakeWhile(x => x > 0)
                            .AsUnitObservable(),
                        hud.CloseAsObservable().Do(_ =>
                        {
                            observer.OnNext(Unit.Default);
                            observer.OnCompleted();
                            window.CloseAsObservable()
                                .Subscribe();
                        })))
                    .Subscribe();
            });
        }
    }
}
