/*
 * Drives the AppLovin SDK and turns its string events into observables for banners, interstitials
 * and reward movies. Hook finds the AppLovin network in the ad manager's distributor, binds this
 * object to it and starts the SDK, so the other members are meant for use after Hook. Each show
 * call fires the SDK request and returns a fresh Subject kept in a field. onAppLovinEventReceived
 * later completes or fails that Subject. In the editor, where no SDK events arrive, the Subject
 * completes on the next frame instead.
 */
using System;
using PrimeFramework.Hook;
using UniRx;
using UnityEngine;
using AppLovinImpl = AppLovin;

namespace PrimeFramework.Ads.Networks.Vendors
{
    public class AppLovinAd : Hooker
    {
        private const string SDK_KEY = "YOUR_APPLOVIN_SDK_KEY";

        private Subject<Unit> _showBannerRequest;
        private Subject<Unit> _showInterstitialRequest;
        private bool _isRewardVideoProvide;
        private Subject<Unit> _showRewardMovieRequest;

        public override void Hook(object present, object baseManager)
        {
            var adManager = baseManager as AdManager;
            var appLovin =
                adManager.Distributor.AdNetworks.Find(network => network is AppLovin) as AppLovin;
            // If the distributor holds no AppLovin network, nothing is bound and the SDK is not
            // started.
            if (appLovin == null) return;
            appLovin.Initialize(this);
            Initialize();
        }

        private void Initialize()
        {
            // Verbose logging is switched on only for Android debug builds. The key is set before
            // InitializeSdk. The rewarded and interstitial preloads at the end are what let
            // CanShowRewardMovie and CanShowInterstitial turn true.
            if (Application.platform == RuntimePlatform.Android && Debug.isDebugBuild)
                AppLovinImpl.SetVerboseLoggingOn(SDK_KEY);
            AppLovinImpl.SetSdkKey(SDK_KEY);
            AppLovinImpl.InitializeSdk();
            AppLovinImpl.SetTestAdsEnabled(Debug.isDebugBuild ? "true" : "false");
            AppLovinImpl.SetUnityAdListener(name);
            AppLovinImpl.SetRewardedVideoUsername(Debug.isDebugBuild ? "demo_user" : "user");
            AppLovinImpl.LoadRewardedInterstitial();
            AppLovinImpl.PreloadInterstitial();
        }

        public bool CanShowInterstitial
        {
            get { return AppLovinImpl.HasPreloadedInterstitial(); }
        }

        public bool CanShowRewardMovie
        {
            get { return AppLovinImpl.IsIncentInterstitialReady(); }
        }

        public IObservable<Unit> ShowBannerAsObservable(bool isShow)
        {
            if (isShow)
            {
                // Disposing the previous Subject drops any subscriber still waiting on an earlier
                // banner. Only the newest request is completed by later events.
                _showBannerRequest?.Dispose();
                _showBannerRequest = null;
                AppLovinImpl.ShowAd(-10000, -50000);
                _showBannerRequest = new Subject<Unit>();
                if (Application.isEditor)
                    Observable.NextFrame().Subscribe(_ =>
                    {
                        _showBannerRequest.OnNext(Unit.Default);
                        _showBannerRequest.OnCompleted();
                    });

                return _showBannerRequest;
            }

            AppLovinImpl.HideAd();
            return Observable.Empty<Unit>();
        }
        
        public IObservable<Unit> ShowInterstitialAsObservable(string placement = null)
        {

            // When nothing is preloaded, this fails at once with a named error and the SDK is not
            // called.
            if (!CanShowInterstitial)
                return Observable.Throw<Unit>(new Exception("NotHasPreloadedInterstitial"));

            _showInterstitialRequest?.Dispose();
            _showInterstitialRequest = null;
            AppLovinImpl.ShowInterstitial(placement);

            _showInterstitialRequest = new Subject<Unit>();
            if (Application.isEditor)
                Observable.NextFrame().Subscribe(_ =>
                {
                    _showInterstitialRequest.OnNext(Unit.Default);
                    _showInterstitialRequest.OnCompleted();
                });

            return _showInterstitialRequest;
        }

        public IObservable<Unit> ShowRewardMovieAsObservable(string placement = null)
        {

            if (!CanShowRewardMovie)
                return Observable.Throw<Unit>(new Exception("IsNotIncentInterstitialReady"));

            _showRewardMovieRequest?.Dispose();
            _showRewardMovieRequest = null;
            AppLovinImpl.ShowRewardedInterstitial(placement);

            _showRewardMovieRequest = new Subject<Unit>();
            if (Application.isEditor)
                Observable.NextFrame().Subscribe(_ =>
                {
                    _showRewardMovieRequest.OnNext(Unit.Default);
                    _showRewardMovieRequest.OnCompleted();
                });

            return _showRewardMovieRequest;
        }

        /// <summary>
        /// Not called from the shown code. The SDK delivers its event strings here through the
        /// listener name registered in Initialize, so the method's name must stay as it is. Banners
        /// succeed on LOADEDBANNER and interstitials on HIDDENINTER, after the ad has closed.
        /// </summary>
        private void onAppLovinEventReceived(string ev)
        {
            Debug.Log("Applovin: " + ev);
            switch (ev)
            {
                case "LOADEDBANNER":
                    _showBannerRequest?.OnNext(Unit.Default);
                    _showBannerRequest?.OnCompleted();
                    break;
                case "LOADBANNERFAILED":
                    _showBannerRequest?.OnError(new Exception(ev));
                    break;
                case "LOADEDINTER":
                    break;
                case "DISPLAYEDINTER":
                    break;
                case "HIDDENINTER":
                    // The next interstitial is preloaded first, so CanShowInterstitial can become
                    // true again once this one closes.
                    AppLovinImpl.PreloadInterstitial();
                    _showInterstitialRequest?.OnNext(Unit.Default);
                    _showInterstitialRequest?.OnCompleted();
                    break;
                case "LOADINTERFAILED":
                    _showInterstitialRequest?.OnError(new Exception(ev));
                    break;
                case "LOADEDREWARDED":
                    break;
                case "HIDDENREWARDED":
                    AppLovinImpl.LoadRewardedInterstitial();
                    // A reward movie succeeds only if REWARDAPPROVED arrived before the video
                    // closed; otherwise closing counts as failure. The next rewarded video is
                    // loaded either way.
                    if (_isRewardVideoProvide)
                    {
                        _showRewardMovieRequest?.OnNext(Unit.Default);
                        _showRewardMovieRequest?.OnCompleted();
                    }
                    else
                    {
                        _showRewardMovieRequest?.OnError(new Exception(ev));
                    }
                    _isRewardVideoProvide = false;
                    break;
                case "REWARDAPPROVED":
                    // Only sets the flag. Completion waits for HIDDENREWARDED.
                    _isRewardVideoProvide = true;
                    break;
                case "USERCLOSEDEARLY":
                case "REWARDREJECTED":
                case "REWARDTIMEOUT":
                case "LOADREWARDEDFAILED":
                    // The flag is cleared here and on HIDDENREWARDED, so no approval carries
                    // over to the next video.
                    _isRewardVideoProvide = false;
                    _showRewardMovieRequest?.OnError(new Exception(ev));
                    break;
            }
        }
    }
}
