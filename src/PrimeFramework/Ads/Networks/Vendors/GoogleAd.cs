/*
 * Wraps Google Mobile Ads formats behind a shared base that keeps a per-platform unit ID pair, a
 * loaded flag and a pending show Subject. Request clears the flag, and the SDK load callbacks set
 * or clear it again. A failed load also fails the pending Subject. BannerAd builds a fresh bottom
 * smart banner on each show and completes its Subject once the banner has loaded, or on the next
 * frame in the editor.
 */
using System;
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Ads.Networks.Vendors
{
    public abstract class GoogleAd
    {
        protected readonly string UnitAdIdiOS;
        protected readonly string UnitAdIdAndroid;

        protected Subject<Unit> _showRequest;

        protected GoogleAd(string unitAdIdiOS, string unitAdIdAndroid)
        {
            UnitAdIdiOS = unitAdIdiOS;
            UnitAdIdAndroid = unitAdIdAndroid;
        }

        /// <summary>
        /// Reads false from each new Request until the SDK reports a load, and false again after a
        /// failed load.
        /// </summary>
        public virtual bool IsLoaded { get; private set; }

        /// <summary>
        /// The unit ID for the platform the app runs on.
        /// </summary>
        protected string UnitAdId => Application.platform == RuntimePlatform.IPhonePlayer ? UnitAdIdiOS : UnitAdIdAndroid;

        public virtual void Request()
        {
            IsLoaded = false;
        }

        protected void HandleOnAdLeavingApplication(object sender, EventArgs eventArgs)
        {
        }

        protected virtual void HandleOnAdLoaded(object sender, EventArgs args)
        {
            Debug.Log("HandleAdLoaded event received");
            IsLoaded = true;
        }

        protected virtual void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
            IsLoaded = false;
            // The error is pushed on a later frame through UniRx scheduling rather than inside the
            // SDK callback. It only reaches a Subject that a show call has created.
            Observable.NextFrame().SubscribeOnMainThread().Subscribe(_ => { _showRequest?.OnError(new Exception(args.Message)); });
        }

        protected void HandleOnAdOpened(object sender, EventArgs args)
        {
            Debug.Log("HandleAdOpened event received");
        }

        protected virtual void HandleOnAdClosed(object sender, EventArgs args)
        {
            Debug.Log("HandleAdClosed event received");
        }

        protected void HandleOnAdLeftApplication(object sender, EventArgs args)
        {
            Debug.Log("HandleAdLeftApplication event received");
        }
    }

    public class BannerAd : GoogleAd
    {
        public BannerAd(string unitAdIdiOS, string unitAdIdAndroid) : base(unitAdIdiOS, unitAdIdAndroid)
        {
        }

        private BannerView _bannerView;

        public override void Request()
        {
            base.Request();
            // Any previous view is destroyed before a new one replaces it, so only one banner view
            // is held at a time. The handlers are attached before LoadAd so the load result
            // reaches them.
            _bannerView?.Destroy();
            _bannerView = new BannerView(UnitAdId, AdSize.SmartBanner, AdPosition.Bottom);
            _bannerView.OnAdLoaded += HandleOnAdLoaded;
            _bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            _bannerView.OnAdOpening += HandleOnAdOpened;
            _bannerView.OnAdClosed += HandleOnAdClosed;
            _bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;
            var request = new AdRequest.Builder()
                .AddTestDevice("YOUR_TEST_DEVICE_ID")
                .Build();
            _bannerView.LoadAd(request);
        }

        public IObservable<Unit> ShowBannerAsObservable(bool isShow)
        {
            if (isShow)
            {
                _showRequest?.Dispose();
                _showRequest = null;
                // Request runs before the new Subject exists. The loaded and failed handlers push
                // on a later frame, and by then the Subject assigned below is in place.
                Request();

                _showRequest = new Subject<Unit>();
                if (Application.isEditor)
                    Observable.NextFrame().SubscribeOnMainThread().Subscribe(_ =>
                    {
                        _showRequest.OnNext(Unit.Default);
                        _showRequest.OnCompleted();
                    });

                return _showRequest;
            }
            // Hiding keeps the view; the next show destroys and rebuilds it anyway.
            _bannerView?.Hide();
            return Observable.Empty<Unit>();
        }

        protected override void HandleOnAdLoaded(object sender, EventArgs args)
        {
            base.HandleOnAdLoaded(sender, args);
            // Completion is deferred to a later frame, like the failure path in the base class.
            Observable.NextFrame().SubscribeOnMainThread().Subscribe(_ =>
            {
                _showRequest?.OnNext(Unit.Default);
                _showRequest?.OnCompleted();
            });
        }
    }
}
