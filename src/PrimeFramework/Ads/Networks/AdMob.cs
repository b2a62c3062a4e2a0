/*
 * Adapts the Google Mobile Ads wrappers to the network interface used by the distributor. Creating
 * it builds a GoogleAds instance, which starts the SDK and begins loading the interstitial and
 * reward video. Readiness is simply those two loaded flags.
 */
using System;
using PrimeFramework.Ads.Networks.Vendors;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Ads.Networks
{
    [Serializable]
    public class AdMob : IAdNetwork, IAdNetworkPropotion, IAdDisplay
    {
        private readonly GoogleAds _googleAds;

        /// <summary>
        /// The lottery weight that AdDistributor reads and writes. Defaults to 100.
        /// </summary>
        public int Percentage { get; set; } = 100;
        public AdMob()
        {
            _googleAds = new GoogleAds();
        }

        public bool CanShowInterstitial
        {
            get { return _googleAds.Interstitial.IsLoaded; }
        }
        public bool CanShowRewardMovie
        {
            get { return _googleAds.RewardVideo.IsLoaded; }
        }
        public IObservable<Unit> ShowBannerAsObservable(bool isShow)
        {
            return _googleAds.Banner.ShowBannerAsObservable(isShow);
        }
        public IObservable<Unit> ShowInterstitialAsObservable(string placement = null)
        {
            // The placement argument is not passed on and has no effect here.
            return _googleAds.Interstitial.ShowInterstitialAsObservable();
        }

        public IObservable<Unit> ShowRewardMovieAsObservable(string placement = null)
        {
            return _googleAds.RewardVideo.ShowRewardMovieAsObservable();
        }
    }
}
