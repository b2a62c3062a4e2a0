/*
 * Exercises windows, screens, dialogs and HUD messages on their own, without playing a stage. UI
 * is opened through the Ui manager's ScenePresenter or through the Dialog, HUD and
 * StarCollectScreen helpers. Time is advanced with Host.Wait, buttons are clicked, and the tests
 * check texts, the input guard's overlay canvas, played sounds and what the returned observables
 * emit, complete or error with. ShowAndConfirm drives both dialog kinds through one path, and
 * ShowStarCollect prepares the star-collect screen for the two button tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CutTheBalloon.UI.Screen;
using CutTheBalloon.UI.Window;
using Example;
using PrimeFramework.Ads;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.URP.DIalog;
using PrimeFramework.URP.HUD;
using PrimeFramework.URP.InputGuard;
using PrimeFramework.URP.Screen;
using PrimeFramework.URP.Ui;
using PrimeFramework.URP.Window;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using HUD = CutTheBalloon.UI.Screen.HUD;
using Object = UnityEngine.Object;

namespace CutTheBalloon.Tests
{
    public class WindowTests : GameTest
    {
        /// <summary>
        /// The input guard's overlay canvas. A dialog window must keep it active and closing the
        /// window must turn it off.
        /// </summary>
        private static GameObject Overlay => Container.BindToManager<InputGuard>().OverlayGuard.OverlayCanvas;

        /// <summary>
        /// Null when no TextHUD exists, so a null result proves the HUD has been destroyed.
        /// </summary>
        private static string HudText => Object.FindObjectOfType<TextHUD>()?.GetComponentInChildren<TMP_Text>().text;

        /// <summary>Opens a dialog through show, checks its texts, clicks OK and checks the close order and sound.</summary>
        private static void ShowAndConfirm(Action<Action> show, string title, string body, string button)
        {
            // Stays null if the action never runs, and Assert.True then fails on the null.
            bool? screenGoneAtAction = null;
            IConfirm frame = null;
            // The lambda reads frame when the action fires, not now. So it records whether the
            // confirm screen was already gone, with Unity's == null also true after destroy.
            show(() => screenGoneAtAction = frame == null || frame.GameObject == null);
            Host.Wait(0.1f);
            frame = Object.FindObjectOfType<ConfirmScreenPresenter>();
            // The window is captured before OK is pressed so its destruction can be checked
            // afterwards with Unity's null comparison.
            var window = frame.GameObject.GetComponentInParent<WindowPresenterBase>();
            Assert.Equal(title, frame.Title.text);
            Assert.Equal(body, frame.Body.text);
            Assert.Equal(button, frame.OkButton.GetComponentInChildren<Text>().text);
            Assert.True(Overlay.activeSelf);

            Assert.True(frame.OkButton.Click());
            Host.Wait(0.1f);
            Assert.True(screenGoneAtAction);
            Assert.True(window == null);
            Assert.False(Overlay.activeSelf);
            // Pressing OK must play a one-shot clip named "OK" on one of the Sound manager's audio
            // sources.
            Assert.Contains(Container.BindToManager<Sound>().GetComponents<AudioSource>().SelectMany(s => s.OneShots),
                clip => clip.name == "OK");
        }

        [Fact]
        public void ConfirmDialogShowsItsTextsAndOkClosesScreenThenWindowThenRunsTheAction()
        {
            ShowAndConfirm(action => Dialog.Show(new Dialog.ConfirmMessage("Reward", "Orb +1", "Yes"), action),
                "Reward", "Orb +1", "Yes");
        }

        [Fact]
        public void NoticeDialogKeepsItsButtonLabelAndClosesLikewise()
        {
            // A notice is built without a button label, yet its button must read "Close".
            ShowAndConfirm(action => Dialog.Show(new Dialog.NoticeMessage("Note", "Saved."), action),
                "Note", "Saved.", "Close");
        }

        [Fact]
        public void TextHudShowsForItsTimeThenCompletes()
        {
            var emitted = 0;
            var completed = false;
            // The HUD lasts 2 s: at 1.8 s it still shows "Go!" and has not completed. At 2.1 s it
            // has emitted once, completed and been removed.
            HUD.ShowAsObservable(new HUD.TextMessage("Go!"), 2f).Subscribe(_ => emitted++, () => completed = true);
            Host.Wait(1.8f);
            Assert.Equal("Go!", HudText);
            Assert.False(completed);

            Host.Wait(0.3f);
            Assert.Equal(1, emitted);
            Assert.True(completed);
            Assert.Null(HudText);
        }

        [Fact]
        public void CountDownShowsThreeTwoOneASecondApartThenCompletes()
        {
            var completed = false;
            HUD.ShowCountDownAsObservable(3).Subscribe(_ => { }, () => completed = true);
            var seen = new List<string>();
            // Sampling at 0.5, 1.5 and 2.5 s lands mid-second, giving "3", "2" and "1". Completion
            // is still pending at 3.0 s and done by 3.2 s.
            for (var i = 0; i < 3; i++)
            {
                Host.Wait(0.5f);
                seen.Add(HudText);
                Host.Wait(0.5f);
            }

            Assert.Equal(new[] { "3", "2", "1" }, seen);
            Assert.False(completed);
            Host.Wait(0.2f);
            Assert.True(completed);
            Assert.Null(HudText);
        }

        private static (StarCollectScreen screen, Func<int> emitted, Func<bool> completed) ShowStarCollect()
        {
            // AdManager is bound and one second elapses before the screen is shown.
            Container.BindToManager<AdManager>();
            Host.Wait(1f);
            var emitted = 0;
            var completed = false;
            StarCollectScreen.ShowAsObservable().Subscribe(_ => emitted++, () => completed = true);
            Host.Wait(0.1f);
            // The counters are locals changed later by the subscription, so they are returned as
            // getters that read the current values after each wait.
            return (Object.FindObjectOfType<StarCollectScreen>(), () => emitted, () => completed);
        }

        private static Button ButtonIn(Component screen, string name) =>
            screen.GetComponentsInChildren<Button>().First(b => b.name == name);

        [Fact]
        public void StarCollectSkipCompletesWithoutAValueAndClosesTheWindow()
        {
            var (screen, emitted, completed) = ShowStarCollect();
            // IsHideAtStartUp is false for this screen: it is shown without the opener's help.
            Assert.True(screen.gameObject.activeSelf);
            // Captured before Skip is pressed so its destruction can be checked.
            var window = screen.GetComponentInParent<UsefulWindow>();

            Assert.True(ButtonIn(screen, "SkipButton").Click());
            Host.Wait(0.1f);
            Assert.Equal(0, emitted());
            Assert.True(completed());
            Assert.True(window == null);
        }

        [Fact]
        public void StarCollectVideoEmitsOnceThenCompletes()
        {
            var (screen, emitted, completed) = ShowStarCollect();
            // After the video, 3 s are enough for one emission, completion and destruction of the
            // screen.
            Assert.True(ButtonIn(screen, "VideoAdButton").Click());
            Host.Wait(3f);
            Assert.Equal(1, emitted());
            Assert.True(completed());
            Assert.True(screen == null);
        }

        [Fact]
        public void ScreensStartHiddenAndOnlyTheLastScreenClosedRaisesAllDestroyed()
        {
            var window = Container.BindToManager<Ui>().ScenePresenter.OpenWindow("UI/Window/HUDWindow");
            var raised = 0;
            window.WindowEvent.WindowTrigger.OnScreenAllDestroyed.ReceiveAsObservable().Subscribe(_ => raised++);
            var screens = new List<ScreenPresenterBase>();
            window.OpenScreenAsObservable("UI/Screen/HUD/TextHUD").Subscribe(screens.Add);
            window.OpenScreenAsObservable("UI/Screen/HUD/TextHUD").Subscribe(screens.Add);
            // Both screens arrive synchronously, since the count is already 2 right after
            // subscribing.
            Assert.Equal(2, screens.Count);
            Assert.All(screens, s => Assert.False(s.gameObject.activeSelf));

            // Closing one of two screens must not raise OnScreenAllDestroyed. Closing the last
            // raises it once.
            screens[0].CloseAsObservable().Subscribe();
            Host.Wait(0.1f);
            Assert.Equal(0, raised);
            var closed = 0;
            screens[1].CloseAsObservable().Subscribe(_ => closed++);
            // Two subscriptions to closing the same screen both receive a value, while the window
            // itself stays alive.
            screens[1].CloseAsObservable().Subscribe(_ => closed++);
            Host.Wait(0.1f);
            Assert.Equal(1, raised);
            Assert.Equal(2, closed);
            Assert.True(window != null);
        }

        [Fact]
        public void UsefulWindowOpensItsScreensAfterItsBackgroundIsSet()
        {
            var window = (UsefulWindow)Container.BindToManager<Ui>().ScenePresenter.OpenWindow("Ui/Window/UsefulWindow");
            window.BackgroundColor = Color.red;
            ScreenPresenterBase screen = null;
            // The screen is opened a frame later, so it is still null right after subscribing and
            // present after one frame time.
            window.OpenScreenAsObservable("UI/Screen/HUD/TextHUD").Subscribe(s => screen = s);
            Assert.Null(screen);

            Host.Wait(Host.FrameTime);
            Assert.NotNull(screen);
            // The background colour set before opening is applied to the overlay image, and the
            // overlay is active.
            Assert.Equal(Color.red, Overlay.GetComponent<Image>().color);
            Assert.True(Overlay.activeSelf);
        }

        [Fact]
        public void OpeningAMissingWindowOrScreenFails()
        {
            var presenter = Container.BindToManager<Ui>().ScenePresenter;
            // A missing window throws synchronously, while a missing screen reports its
            // ArgumentException through OnError instead of throwing.
            Assert.Throws<ArgumentException>(() => presenter.OpenWindow("UI/Window/None"));
            Exception error = null;
            presenter.OpenWindow("UI/Window/HUDWindow").OpenScreenAsObservable("UI/Screen/None").Subscribe(_ => { }, e => error = e);
            Assert.IsType<ArgumentException>(error);
        }
    }
}
