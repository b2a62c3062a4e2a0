/*
 * Spreads ad requests across a fixed set of ad networks by weighted lottery and exposes the
 * weights as a per-platform config. Each show call draws a fresh random order from the networks'
 * Percentage values. Interstitials and reward movies filter that order by readiness. The order is
 * then folded into one observable through DisplayExtend. The DistributionConfig property reads and
 * writes the same Percentage values on the shared network instances, and Dict serializes them to
 * JSON under a platform-specific key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrimeFramework.Ads.Networks;
using PrimeFramework.Ads.Networks.Vendors;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Ads
{
    using AppLovin = PrimeFramework.Ads.Networks.AppLovin;

    public class AdDistributor : IAdDistributor, IAdDisplay
    {
        /// <summary>
        /// The order of this array decides how zero-weight networks are appended at the end of a
        /// lottery and which AppLovin instance AppLovinAd.Hook finds. Both networks default to
        /// Percentage 100, so each is equally likely to be drawn first.
        /// </summary>
        private readonly IAdNetwork[] _adNetwork =
        {
            new AppLovin(),
            new AdMob()
        };

        /// <summary>
        /// The platform only feeds the OS name in DistributionConfig and the suffix of
        /// ProportionKey.
        /// </summary>
        public AdDistributor(Platform platform)
        {
            Platform = platform;
        }

        private Platform Platform { get; }

        private const string FB_RC_ADNETWORKS_PROPORTION = "ad_networks_proportion";

        public List<IAdNetwork> AdNetworks
        {
            // ToList builds a new list over the same network instances. Callers can change a
            // network's Percentage through it but cannot add or remove networks.
            get { return _adNetwork.ToList(); }
        }

        public DistributionConfig DistributionConfig
        {
            get
            {
                // Each network is named by its class name, such as "AppLovin" or "AdMob", paired
                // with its current weight.
                return new DistributionConfig(Platform.ToString("G"),
                    AdNetworks.ConvertAll(ad => new DistributionRatio(ad.GetType().Name, ad.Percentage)));
            }
            set
            {
                // Networks are matched by class name. Any network missing from the incoming config
                // gets Percentage 1, not 0, so it stays drawable. Example: a config listing only
                // AdMob at 30 leaves AdMob at 30 and AppLovin at 1, so AppLovin is drawn first
                // about 1 time in 31.
                AdNetworks.ForEach(ad =>
                {
                    var network = value.Networks.Find(n => n.Network == ad.GetType().Name);
                    ad.Percentage = network == null ? 1 : network.Percentage;
                });
            }
        }

        public string ProportionKey
        {
            // The Platform enum's name is appended with format G, giving "ad_networks_proportion_"
            // followed by that name.
            get { return string.Format("{0}_{1:G}", FB_RC_ADNETWORKS_PROPORTION, Platform); }
        }

        public Dictionary<string, object> Dict
        {
            get
            {
                var dict = new Dictionary<string, object>();
                // JsonUtility writes the public fields. With default weights the value looks like
                // {"OS":"<platform>","Networks":[{"Network":"AppLovin","Percentage":100},{"Network":"AdMob","Percentage":100}]}.
                dict.Add(ProportionKey, JsonUtility.ToJson(DistributionConfig));
                return dict;
            }
        }

        public bool CanShowInterstitial
        {
            // True when at least one network reports a loaded interstitial. The reward movie check
            // below uses the same rule.
            get { return 0 < AdNetworks.Count(network => network.CanShowInterstitial); }
        }

        public bool CanShowRewardMovie
        {
            get { return 0 < AdNetworks.Count(network => network.CanShowRewardMovie); }
        }

        public IObservable<Unit> ShowBannerAsObservable(bool isShow)
        {
            if (isShow)
            {
                // Banners ignore readiness, so every network in the drawn order is a candidate.
                var lotteryedNetworks = new LinkedList<IAdNetwork>(LotteryedNetworks);
                if (lotteryedNetworks.Count == 0 || lotteryedNetworks.First() == null)
                    return Observable.Throw<Unit>(new Exception("NotDistributableBanner"));
                var showBannerAsObservable =
                    lotteryedNetworks.First().ShowBannerAsObservable(isShow);
                lotteryedNetworks.RemoveFirst();
                while (0 < lotteryedNetworks.Count)
                {
                    // Each later network is folded around the chain built so far through
                    // DisplayExtend. The first-drawn network ends up innermost.
                    showBannerAsObservable = DisplayExtend.CatchShowBannerAsObservable(showBannerAsObservable,
                        lotteryedNetworks.First(), isShow);
                    lotteryedNetworks.RemoveFirst();
                }

                // The hide observables for every network are combined and placed ahead of the show
                // chain with Concat. Subscribers therefore reach the show chain only after all
                // hides have completed.
                return Observable.Concat(
                    Observable.WhenAll(AdNetworks.ConvertAll(network => network.ShowBannerAsObservable(false))),
                    showBannerAsObservable);
            }

            return Observable.WhenAll(AdNetworks.ConvertAll(network => network.ShowBannerAsObservable(false)));
        }

        public IObservable<Unit> ShowInterstitialAsObservable(string placement = null)
        {
            // Filtering keeps the lottery order but drops networks with nothing loaded, so such a
            // network is never tried. If no network is ready, the call fails with the named error
            // below.
            var lotteryedNetworks = new LinkedList<IAdNetwork>(LotteryedNetworks.FindAll(network => network.CanShowInterstitial));
            if (lotteryedNetworks.Count == 0 || lotteryedNetworks.First() == null)
                return Observable.Throw<Unit>(new Exception("NotDistributableInterstitial"));
            var showInterstitialAsObservable =
                lotteryedNetworks.First().ShowInterstitialAsObservable(placement);
            lotteryedNetworks.RemoveFirst();
            while (0 < lotteryedNetworks.Count)
            {
                showInterstitialAsObservable = DisplayExtend.CatchShowInterstitialAsObservable(showInterstitialAsObservable,
                    lotteryedNetworks.First(), placement);
                lotteryedNetworks.RemoveFirst();
            }

            return showInterstitialAsObservable;
        }

        public IObservable<Unit> ShowRewardMovieAsObservable(string placement = null)
        {
            var lotteryedNetworks = new LinkedList<IAdNetwork>(LotteryedNetworks.FindAll(network => network.CanShowRewardMovie));
            if (lotteryedNetworks.Count == 0 || lotteryedNetworks.First() == null)
                return Observable.Throw<Unit>(new Exception("NotDistributableRewardMovie"));
            var showRewardMovieAsObservable =
                lotteryedNetworks.First().ShowRewardMovieAsObservable(placement);
            lotteryedNetworks.RemoveFirst();
            while (0 < lotteryedNetworks.Count)
            {
                showRewardMovieAsObservable = DisplayExtend.CatchShowRewardMovieAsObservable(showRewardMovieAsObservable,
                    lotteryedNetworks.First(), placement);
                lotteryedNetworks.RemoveFirst();
            }

            return showRewardMovieAsObservable;
        }

        /// <summary>
        /// Draws the networks without replacement, each pick weighted by Percentage among those
        /// still left, and returns them in draw order. Example with AppLovin at 70 and AdMob at 30:
        /// the roll lies in 0 to 99. A roll of 50 gives 50-70=-20, so AppLovin comes first. A roll
        /// of 80 gives 10, then 10-30=-20, so AdMob comes first. The last network is then picked
        /// alone.
        /// </summary>
        private List<IAdNetwork> LotteryedNetworks
        {
            get
            {
                var preDistribution = new List<IAdNetwork>(_adNetwork);
                var distribution = new List<IAdNetwork>();

                while (0 < preDistribution.Count)
                {
                    var total = preDistribution.Sum(network => network.Percentage);
                    // When the remaining weights sum to zero or less, the rest are appended in
                    // array order. This is also the only way a zero-weight network gets in, since
                    // a roll never goes negative on a weight of 0.
                    if (total <= 0)
                    {
                        distribution.AddRange(preDistribution);
                        break;
                    }

                    // The integer overload excludes the upper bound, so the roll lies in 0 to
                    // total-1.
                    var random = UnityEngine.Random.Range(0, total);
                    foreach (var network in preDistribution)
                    {
                        random = random - network.Percentage;
                        if (0 <= random)
                            continue;
                        distribution.Add(network);
                        // Removing inside the foreach is followed at once by break, so the loop
                        // never continues over the changed list.
                        preDistribution.Remove(network);
                        break;
                    }
                }

                return distribution;
            }
        }
    }

    /// <summary>
    /// Serializable with public fields so JsonUtility can write it in Dict. OS holds the Platform
    /// name and Networks holds one entry per network.
    /// </summary>
    [Serializable]
    public class DistributionConfig
    {
        public string OS;
        public List<DistributionRatio> Networks;

        public DistributionConfig(string os, List<DistributionRatio> networks)
        {
            OS = os;
            Networks = networks;
        }
    }

    /// <summary>
    /// One network's weight, keyed by the network's class name, which is the same name the
    /// DistributionConfig setter matches on.
    /// </summary>
    [Serializable]
    public class DistributionRatio
    {
        public string Network;
        public int Percentage;

        public DistributionRatio(string network, int percentage)
        {
            Network = network;
            Percentage = percentage;
        }
    }
}
