// Stand-in for the AppLovin Unity plugin's global AppLovin class: a plain ad service, no network; it answers
// through GameObject.SendMessage("onAppLovinEventReceived", event) to the listener object, as the plugin does.
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

/// <summary>Static AppLovin SDK API; loads and shows answer on later frames with the plugin's event strings.</summary>
public static class AppLovin
{
    /// <summary>Test switch: while true banner, interstitial and rewarded loads fail. Cleared on EngineLoop.Reset.</summary>
    public static bool FailLoads;
    /// <summary>Ads shown so far ("banner", "interstitial", "rewarded"). Cleared on EngineLoop.Reset.</summary>
    public static readonly List<string> Shown = new List<string>();

    private static string _listener;
    private static bool _interstitialReady, _rewardedReady;

    static AppLovin()
    {
        EngineLoop.Resetting += () =>
        {
            FailLoads = _interstitialReady = _rewardedReady = false;
            _listener = null;
            Shown.Clear();
        };
    }

    public static void SetSdkKey(string sdkKey) { }
    public static void InitializeSdk() { Debug.Log("[Ads] AppLovin initialized"); }
    public static void SetVerboseLoggingOn(string value) { }
    public static void SetTestAdsEnabled(string value) { }
    public static void SetRewardedVideoUsername(string username) { }

    /// <summary>Names the GameObject that receives onAppLovinEventReceived.</summary>
    public static void SetUnityAdListener(string gameObjectName) { _listener = gameObjectName; }

    public static void PreloadInterstitial()
    {
        Later.Frames(1, () => Send((_interstitialReady = !FailLoads) ? "LOADEDINTER" : "LOADINTERFAILED"));
    }

    public static void LoadRewardedInterstitial()
    {
        Later.Frames(1, () => Send((_rewardedReady = !FailLoads) ? "LOADEDREWARDED" : "LOADREWARDEDFAILED"));
    }

    public static bool HasPreloadedInterstitial() { return _interstitialReady; }

    public static bool IsIncentInterstitialReady() { return _rewardedReady; }

    /// <summary>Loads and shows the banner: LOADEDBANNER (or LOADBANNERFAILED) next frame.</summary>
    public static void ShowAd(float xPos, float yPos)
    {
        Later.Frames(1, () =>
        {
            if (FailLoads) { Send("LOADBANNERFAILED"); return; }
            Record("banner");
            Send("LOADEDBANNER");
        });
    }

    public static void HideAd() { }

    /// <summary>DISPLAYEDINTER next frame, HIDDENINTER the frame after; LOADINTERFAILED when none is ready.</summary>
    public static void ShowInterstitial(string placement)
    {
        if (!_interstitialReady) { Later.Frames(1, () => Send("LOADINTERFAILED")); return; }
        _interstitialReady = false;
        Record("interstitial");
        Later.Frames(1, () => Send("DISPLAYEDINTER"));
        Later.Frames(2, () => Send("HIDDENINTER"));
    }

    /// <summary>DISPLAYEDREWARDED, then REWARDAPPROVED, then HIDDENREWARDED on the next three frames.</summary>
    public static void ShowRewardedInterstitial(string placement)
    {
        if (!_rewardedReady) { Later.Frames(1, () => Send("LOADREWARDEDFAILED")); return; }
        _rewardedReady = false;
        Record("rewarded");
        Later.Frames(1, () => Send("DISPLAYEDREWARDED"));
        Later.Frames(2, () => Send("REWARDAPPROVED"));
        Later.Frames(3, () => Send("HIDDENREWARDED"));
    }

    private static void Record(string kind)
    {
        Shown.Add(kind);
        Debug.Log("[Ads] AppLovin " + kind + " shown");
    }

    private static void Send(string ev)
    {
        var listener = _listener == null ? null : GameObject.Find(_listener);
        if (listener != null) listener.SendMessage("onAppLovinEventReceived", ev);
    }
}
