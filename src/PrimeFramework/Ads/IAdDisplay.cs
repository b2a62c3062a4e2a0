using System;
using UniRx;

namespace PrimeFramework.Ads
{
    /// <summary>
    /// What can show ads: a network, the distributor and the manager.
    /// </summary>
    public interface IAdDisplay
    {
        bool CanShowInterstitial { get; }
        bool CanShowRewardMovie { get; }
        IObservable<Unit> ShowBannerAsObservable(bool isShow);
        IObservable<Unit> ShowInterstitialAsObservable(string placement = null);
        IObservable<Unit> ShowRewardMovieAsObservable(string placement = null);
    }

    /// <summary>
    /// Hands out ads over several networks by their weights.
    /// </summary>
    public interface IAdDistributor
    {
    }

    public enum Platform
    {
        Android,
        iOS
    }

    /// <summary>
    /// Chains a next network behind a show: when the show fails, the next network is tried.
    /// </summary>
    public static class DisplayExtend
    {
        public static IObservable<Unit> CatchShowBannerAsObservable(IObservable<Unit> show, IAdDisplay next, bool isShow)
        {
            return show.Catch((Exception ex) => next.ShowBannerAsObservable(isShow));
        }

        public static IObservable<Unit> CatchShowInterstitialAsObservable(IObservable<Unit> show, IAdDisplay next, string placement)
        {
            return show.Catch((Exception ex) => next.ShowInterstitialAsObservable(placement));
        }

        public static IObservable<Unit> CatchShowRewardMovieAsObservable(IObservable<Unit> show, IAdDisplay next, string placement)
        {
            return show.Catch((Exception ex) => next.ShowRewardMovieAsObservable(placement));
        }
    }
}
