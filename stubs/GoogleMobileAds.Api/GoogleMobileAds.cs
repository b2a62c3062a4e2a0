// Stand-in for the Google Mobile Ads (AdMob) Unity SDK, GoogleMobileAds.Api: a plain ad service, no network.
using System;
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>SDK entry; holds the test switch and the record of shown ads.</summary>
    public static class MobileAds
    {
        /// <summary>Test switch: while true every load raises OnAdFailedToLoad. Cleared on EngineLoop.Reset.</summary>
        public static bool FailLoads;
        /// <summary>Ads shown so far ("banner", "interstitial", "rewarded"). Cleared on EngineLoop.Reset.</summary>
        public static readonly List<string> Shown = new List<string>();

        static MobileAds()
        {
            EngineLoop.Resetting += () => { FailLoads = false; Shown.Clear(); };
        }

        public static void Initialize(string appId) { Debug.Log("[Ads] AdMob initialized with " + appId); }

        public static void SetiOSAppPauseOnBackground(bool pause) { }

        internal static void Record(string kind)
        {
            Shown.Add(kind);
            Debug.Log("[Ads] AdMob " + kind + " shown");
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    /// <summary>Load state and the events every ad format raises; a load answers on the next frame.</summary>
    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        protected bool Loaded, Destroyed;
        protected string UnitId;

        public bool IsLoaded() { return Loaded && !Destroyed; }

        public void Destroy() { Destroyed = true; Loaded = false; }

        protected void Load(Action onLoaded = null)
        {
            Loaded = false;
            Debug.Log("[Ads] AdMob loads unit " + UnitId);
            Later.Frames(1, () =>
            {
                if (Destroyed) return;
                if (MobileAds.FailLoads)
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                    return;
                }
                Loaded = true;
                onLoaded?.Invoke();
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>Consumes the loaded ad: Opening next frame, Closed after closeFrames.</summary>
        protected bool Play(string kind, int closeFrames)
        {
            if (!IsLoaded()) return false;
            Loaded = false;
            MobileAds.Record(kind);
            At(1, () => OnAdOpening?.Invoke(this, EventArgs.Empty));
            At(closeFrames, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
            return true;
        }

        protected void At(int frames, Action action)
        {
            Later.Frames(frames, () => { if (!Destroyed) action(); });
        }
    }

    /// <summary>A banner shows itself once loaded until hidden.</summary>
    public class BannerView : AdBase
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { UnitId = adUnitId; }

        public bool IsShowing { get; private set; }

        public void LoadAd(AdRequest request) { Load(() => { IsShowing = true; MobileAds.Record("banner"); }); }

        public void Hide() { IsShowing = false; }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { UnitId = adUnitId; }

        public void LoadAd(AdRequest request) { Load(); }

        /// <summary>Opens next frame and closes the frame after; does nothing unless loaded.</summary>
        public void Show() { Play("interstitial", 2); }
    }

    /// <summary>The SDK's single rewarded video; a show raises Opening and Started, then Rewarded, then Closed.</summary>
    public class RewardBasedVideoAd : AdBase
    {
        private static RewardBasedVideoAd _instance;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        static RewardBasedVideoAd()
        {
            EngineLoop.Resetting += () => _instance = null;
        }

        private RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance { get { return _instance ?? (_instance = new RewardBasedVideoAd()); } }

        public void LoadAd(AdRequest request, string adUnitId) { UnitId = adUnitId; Load(); }

        public void Show()
        {
            if (!Play("rewarded", 3)) return;
            At(1, () => OnAdStarted?.Invoke(this, EventArgs.Empty));
            At(2, () => OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 }));
        }
    }
}
