/*
 * Opens modal dialogs through the UI manager's scene presenter. Each call opens the dialog window,
 * loads a confirm or notice screen into it, fills the title and body, and wires the OK button.
 * Pressing OK plays the OK sound and waits for the screen's close stream, then closes the window
 * and finally runs the optional callback. Both overloads drive their screen through IConfirm; only
 * the confirm variant also relabels the button.
 */
using System;
using CutTheBalloon.Audio;
using DG.Tweening;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.URP.DIalog;
using PrimeFramework.URP.Screen;
using PrimeFramework.URP.Window;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CutTheBalloon.UI.Screen
{
    public static class Dialog
    {
        /// <summary>
        /// Payload for a dialog with title and body only; the button keeps the label the prefab
        /// gives it.
        /// </summary>
        public struct NoticeMessage
        {
            public readonly string Title;
            public readonly string Message;

            public NoticeMessage(string title, string message)
            {
                Title = title;
                Message = message;
            }
        }

        /// <summary>
        /// Payload that also carries the label written into the OK button's child Text.
        /// </summary>
        public struct ConfirmMessage
        {
            public readonly string Title;
            public readonly string Message;
            public readonly string ButtonText;

            public ConfirmMessage(string title, string message, string buttonText)
            {
                Title = title;
                Message = message;
                ButtonText = buttonText;
            }
        }

        /// <summary>
        /// Returns at once; closeAction runs only after the screen's and then the window's close
        /// streams emit, and never if OK is not pressed.
        /// </summary>
        public static void Show(ConfirmMessage message, Action closeAction = null)
        {
            var window = Container.BindToManager<PrimeFramework.URP.Ui.Ui>().ScenePresenter
                .OpenWindow("UI/Window/DialogWindow");

            window.OpenScreenAsObservable("UI/Screen/Dialog/ConfirmScreen")
                .Subscribe(screen =>
                {
                    var frame = screen.GetComponent<IConfirm>();
                    frame.GameObject.SetActive(true);
                    frame.Title.text = message.Title;
                    frame.Body.text = message.Message;
                    // The label is a UnityEngine.UI Text found among the OK button's children, not
                    // a TMP text.
                    frame.OkButton.GetComponentInChildren<Text>().text = message.ButtonText;
                    frame.OkButton.OnClickAsObservable()
                        .Subscribe(__ =>
                        {
                            frame.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK);
                            // Window closing is chained after the screen's close stream emits, and
                            // the callback after the window's close stream emits.
                            frame.CloseAsObservable
                                .Subscribe(___ =>
                                {
                                    window.CloseAsObservable()
                                        .Subscribe(unit => closeAction?.Invoke());
                                });
                        })
                        .AddTo(frame.CompositeDisposable);
                });
        }

        public static void Show(NoticeMessage message, Action closeAction = null)
        {
            var window = Container.BindToManager<PrimeFramework.URP.Ui.Ui>().ScenePresenter
                .OpenWindow("UI/Window/DialogWindow");

            window.OpenScreenAsObservable("UI/Screen/Dialog/NoticeScreen")
                .Subscribe(screen =>
                {
                    // The notice screen is also driven through IConfirm; its button label is left
                    // untouched.
                    var frame = screen.GetComponent<IConfirm>();
                    frame.GameObject.SetActive(true);
                    frame.Title.text = message.Title;
                    frame.Body.text = message.Message;
                    frame.OkButton.OnClickAsObservable()
                        .Subscribe(__ =>
                        {
                            frame.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK);
                            frame.CloseAsObservable
                                .Subscribe(___ =>
                                {
                                    window.CloseAsObservable()
                                        .Subscribe(unit => closeAction?.Invoke());
                                });
                        })
                        .AddTo(frame.CompositeDisposable);
                });
        }
    }
}
