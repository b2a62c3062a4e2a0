/*
 * Wraps a Google Mobile Ads interstitial. Request replaces any previous ad instance, wires its
 * events and starts a load. ShowInterstitialAsObservable shows a loaded ad and returns a subject
 * that emits once and completes after the ad closes. Closing the ad starts loading the next one at
 * once, and showing with nothing loaded starts a load and fails immediately. The subject lives in
 * the shared _showRequest field, so each show replaces the one before it.
 */
using System;
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Ads.Networks.Vendors
{
    /// <summary>
    /// インステージラル広告.
    /// </summary>
    public class InterstitialAd : GoogleAd
    {
        // インスタンス.
        private GoogleMobileAds.Api.InterstitialAd _interstitial;

        public InterstitialAd(string unitAdIdiOS, string unitAdIdAndroid) : base(unitAdIdiOS, unitAdIdAndroid)
        {
        }

        /// <summary>
        /// False until Request has created an instance and the SDK reports it loaded.
        /// </summary>
        public override bool IsLoaded => _interstitial != null && _interstitial.IsLoaded();

        /// <summary>
        /// 広告のリクエストを行います.
        /// </summary>
        public override void Request()
        {
            base.Request();

            // 前回広告が存在する場合は、削除.
            _interstitial?.Destroy();
            _interstitial = null;

            // 広告自体のインスタンスを作成します.
            _interstitial = new GoogleMobileAds.Api.InterstitialAd(UnitAdId);

            // リクエストで使用される各サーバーからのイベントをハンドル処理をバインドしておく.
            _interstitial.OnAdLoaded += HandleOnAdLoaded;
            _interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            _interstitial.OnAdOpening += HandleOnAdOpened;
            _interstitial.OnAdClosed += HandleOnAdClosed;
            _interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;

            // デバイスのIDを登録し、テストで広告をインステージラル広告をLoadします.
            // => お問い合わせの際は、Loadした際のLogをお送り下さい.
            // "Use RequestConfiguration.Builder.setTestDevices to get test ads on this device."という文面の後にIDが記載されています.
            var request = new AdRequest.Builder()
                .AddTestDevice("TEST_DEVICE_ID")
                .Build();

            _interstitial.LoadAd(request);
        }

        /// <summary>
        /// インステージラル広告を閉じた時のハンドル処理.
        /// </summary>
        /// <param name="sender">イベントリスナー.</param>
        /// <param name="args">イベントに引いてくる値.</param>
        protected override void HandleOnAdClosed(object sender, EventArgs args)
        {
            base.HandleOnAdClosed(sender, args);
            // Starts loading a new instance as soon as this one closes, so the next show has an ad
            // ready.
            Request();

            // Signals success on the next main-thread frame, completing the subject that the show
            // call returned.
            Observable.NextFrame()
                .SubscribeOnMainThread()
                .Subscribe(
                    _ =>
                    {
                        _showRequest?.OnNext(Unit.Default);
                        _showRequest?.OnCompleted();
                    }
                );
        }

        /// <summary>
        /// インステージラル広告を表示.
        /// </summary>
        public IObservable<Unit> ShowInterstitialAsObservable()
        {
            if (!IsLoaded)
            {
                Request();
                // The caller gets an error while the load started above runs, and must call again
                // once IsLoaded is true.
                return Observable.Throw<Unit>(new Exception("IsNotLoadedInterstitial"));
            }
            // The earlier subject is disposed without completing, so only the newest caller is
            // signalled.
            _showRequest?.Dispose();
            _showRequest = null;
            _interstitial.Show();
            _showRequest = new Subject<Unit>();

            // In the editor the subject emits and completes one frame later without waiting for
            // the closed event.
            if (Application.isEditor) Observable.NextFrame()
                .SubscribeOnMainThread()
                .Subscribe(
                    _ =>
                    {
                        _showRequest.OnNext(Unit.Default);
                        _showRequest.OnCompleted();
                    }
                );

            return _showRequest;
        }

        /// <summary>
        /// インステージラル広告を削除します.
        /// </summary>
        public void Destroy()
        {
            // Needs a prior Request; before that the field is null.
            _interstitial.Destroy();
        }
    }
}
