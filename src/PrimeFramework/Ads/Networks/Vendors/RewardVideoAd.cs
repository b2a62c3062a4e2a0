/*
 * Drives the shared rewarded-video instance from Google Mobile Ads and turns its events into a
 * one-shot result for the caller of ShowRewardMovieAsObservable. A flag is cleared when playback
 * starts and set when the reward is granted. The reward event emits success on the next frame,
 * while closing with the flag still clear emits an error. Closing always requests the next video.
 * The shared _showRequest subject is replaced on every show.
 */
using System;
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Ads.Networks.Vendors
{
    /// <summary>
    /// リワードビデオ広告.
    /// </summary>
    public class RewardVideoAd : GoogleAd
    {
        private readonly RewardBasedVideoAd _rewardBasedVideoAd;

        private bool _isRewardProvide;

        public RewardVideoAd(string unitAdIdiOS, string unitAdIdAndroid) : base(unitAdIdiOS, unitAdIdAndroid)
        {
            // The SDK exposes one shared instance, so handlers are attached here, once per
            // constructed object, rather than in Request.
            _rewardBasedVideoAd = RewardBasedVideoAd.Instance;
            _rewardBasedVideoAd.OnAdLoaded += HandleOnAdLoaded;
            _rewardBasedVideoAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            _rewardBasedVideoAd.OnAdOpening += HandleOnAdOpened;
            _rewardBasedVideoAd.OnAdStarted += HandleOnAdStared;
            _rewardBasedVideoAd.OnAdRewarded += HandleOnAdRewarded;
            _rewardBasedVideoAd.OnAdClosed += HandleOnAdClosed;
            _rewardBasedVideoAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;
        }

        /// <summary>
        /// True only once the shared instance reports a loaded video.
        /// </summary>
        public override bool IsLoaded => _rewardBasedVideoAd != null && _rewardBasedVideoAd.IsLoaded();

        /// <summary>
        /// 広告のリクエストを行います.
        /// </summary>
        public override void Request()
        {
            base.Request();
            // デバイスのIDを登録し、テストでRewardVideoAdをLoadします.
            // => お問い合わせの際は、Loadした際のLogをお送り下さい.
            // "Use RequestConfiguration.Builder.setTestDevices to get test ads on this device."という文面の後にIDが記載されています.
            var request = new AdRequest.Builder()
                .AddTestDevice("TEST_DEVICE_ID")
                .Build();
            // The shared instance takes the unit id on each load call rather than at construction.
            _rewardBasedVideoAd.LoadAd(request, UnitAdId);
        }

        /// <summary>
        /// 広告が始まった際のハンドル処理.
        /// </summary>
        /// <param name="sender">イベントリスナー.</param>
        /// <param name="args">イベントに引いてくる値.</param>
        private void HandleOnAdStared(object sender, EventArgs args)
        {
            // Reset at the start of each playback, so a reward from an earlier video cannot count
            // for this one.
            _isRewardProvide = false;
            Debug.Log("HandleAdOpened event received");
        }

        /// <summary>
        /// 広告の報酬をプロバイドした際のハンドル処理.
        /// </summary>
        /// <param name="sender">イベントリスナー.</param>
        /// <param name="args">イベントに引いてくる値.</param>
        private void HandleOnAdRewarded(object sender, Reward args)
        {
            Debug.Log("HandleRewardBasedVideoRewarded event received for " + args.Amount + " " + args.Type);
            _isRewardProvide = true;
            // Success is signalled when the reward is granted, not when the ad closes, so the
            // caller hears of it even before the video is dismissed.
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
        /// リワードビデオ広告を閉じた時のハンドル処理.
        /// </summary>
        /// <param name="sender">イベントリスナー.</param>
        /// <param name="args">イベントに引いてくる値.</param>
        protected override void HandleOnAdClosed(object sender, EventArgs args)
        {
            base.HandleOnAdClosed(sender, args);
            // Preloads the next video as soon as this one closes.
            Request();

            // Closing before the reward event fired reports "NotProvideReward_EarlyClose" to the
            // caller one frame later; once the reward was granted, closing adds nothing.
            if (!_isRewardProvide)
                Observable.NextFrame()
                    .SubscribeOnMainThread()
                    .Subscribe(
                        _ => _showRequest?.OnError(new Exception("NotProvideReward_EarlyClose"))
                    );
        }

        /// <summary>
        /// リワードビデオ広告を表示.
        /// </summary>
        public IObservable<Unit> ShowRewardMovieAsObservable()
        {
            if (!IsLoaded)
            {
                Request();
                // Returns an error at once while the load started above runs.
                return Observable.Throw<Unit>(new Exception("IsNotLoadedRewardMovie"));
            }
            _showRequest?.Dispose();
            _showRequest = null;
            _rewardBasedVideoAd.Show();
            _showRequest = new Subject<Unit>();

            // In the editor the caller gets success one frame later, with no reward event
            // involved.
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
    }
}
