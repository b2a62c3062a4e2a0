/*
 * Adapts AppLovinAd to the network interface used by the distributor, forwarding every readiness
 * check and show call to it. The AppLovinAd is bound later through Initialize, which
 * AppLovinAd.Hook calls after finding this instance in the distributor's network list.
 */
using System;
using PrimeFramework.Ads.Networks.Vendors;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Ads.Networks
{
    [Serializable]
    public class AppLovin : IAdNetwork, IAppLovinNetworkInitializer, IAdNetworkPropotion, IAdDisplay
    {
        private AppLovinAd _appLovinAd;
        public int Percentage { get; set; } = 100;

        /// <summary>
        /// Must run before any member other than Percentage is used, since all of them read
        /// _appLovinAd.
        /// </summary>
        public void Initialize(AppLovinAd appLovinAd)
        {
            _appLovinAd = appLovinAd;
        }

        public bool CanShowInterstitial
        {
            get { return _appLovinAd.CanShowInterstitial; }
        }

        public bool CanShowRewardMovie
        {
            get { return _appLovinAd.CanShowRewardMovie; }
        }
        public IObservable<Unit> ShowBannerAsObservable(bool isShow)
        {
            return _appLovinAd.ShowBannerAsObservable(isShow);
        }
        public IObservable<Unit> ShowInterstitialAsObservable(string placement = null)
        {
            return _appLovinAd.ShowInterstitialAsObservable(placement);
        }

        public IObservable<Unit> ShowRewardMovieAsObservable(string placement = null)
        {
            return _appLovinAd.ShowRewardMovieAsObservable(placement);
        }
    }
}
