/*
 * A modal window that tints its input-guard overlay with a set colour and closes itself once all
 * screens are destroyed. Before every open, a handler waits one frame and then writes
 * BackgroundColor into the overlay canvas's Image.
 */
using System;
using PrimeFramework.DI;
using PrimeFramework.URP.InputGuard;
using PrimeFramework.URP.Window;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CutTheBalloon.UI.Window
{
    public class UsefulWindow : ModalWindow
    {
        private Color _backgroundColor;

        public Color BackgroundColor
        {
            // This value can only be written. It is applied on the next open, so a change made
            // while the window is open does not show until it opens again.
            set => this._backgroundColor = value;
        }

        protected override void Awake()
        {
            base.Awake();

            this.WindowEvent.WindowTrigger.OnOpen.Before.Recieve(this.ChangeInputGuardBackgoundAsObservable).AddTo(this);

            this.WindowEvent.WindowTrigger.OnScreenAllDestroyed.ReceiveAsObservable()
                .Do(_ =>  this.CloseAsObservable().Subscribe()).Subscribe()
                .AddTo(this);
        }

        private IObservable<Unit> ChangeInputGuardBackgoundAsObservable(WindowPresenterBase presenterBase)
        {
            // ForEachAsync turns the one-frame wait into a single-Unit observable that completes
            // only after the colour has been applied.
            return Observable.NextFrame()
                .Take(1)
                .ForEachAsync(_ =>
                {
                    PrimeFramework.URP.InputGuard.OverlayGuardService windowBackground = this.GetManager<PrimeFramework.URP.InputGuard.InputGuard>().OverlayGuard;
                    windowBackground.OverlayCanvas.GetComponent<Image>().color = this._backgroundColor;
                });
        }

    }
}
