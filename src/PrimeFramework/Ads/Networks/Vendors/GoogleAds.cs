/*
 * Sets up the Google Mobile Ads SDK and holds one banner, one interstitial and one reward video
 * wrapper, each given its iOS and Android unit IDs. The IDs are fixed once at type initialization
 * from the debug-build flag, and all are built on the shared publisher part in AppId.
 */
using GoogleMobileAds.Api;
using UnityEngine;

// 以下を参照.
// https://codelabs.developers.google.com/codelabs/admob-unity-codelab-step-1
// https://developers.google.com/admob/android/test-ads
namespace PrimeFramework.Ads.Networks.Vendors
{
    /// <summary>
    /// Google Ads初期化をおこなっています.
    /// </summary>
    public class GoogleAds
    {
        // Debugでは実験 ID / Releaseでは本番 ID.
        private static readonly string AppId = Debug.isDebugBuild ? "ca-app-pub-3940256099942544" : "ca-app-pub-RELEASE_PUBLISHER_ID";

        // Android.
        private static readonly string AppId_Android = AppId + (Debug.isDebugBuild
            ? "~3347511713"
            : "~RELEASE_ANDROID_APP_ID");

        // IOS.
        private static readonly string AppId_iOS = AppId + (Debug.isDebugBuild
            ? "~1458002511"
            : "~RELEASE_IOS_APP_ID");

        // Android.
        private static readonly string BannerId_Android = AppId + (Debug.isDebugBuild
            ? "/6300978111"
            : "/RELEASE_ANDROID_BANNER_ID");

        // IOS.
        private static readonly string BannerId_iOS = AppId + (Debug.isDebugBuild ? "/2934735716" : "/RELEASE_IOS_BANNER_ID");

        // Android.
        private static readonly string InterstitialId_Android = AppId + (Debug.isDebugBuild
            ? "/1033173712"
            : "/RELEASE_ANDROID_INTERSTITIAL_ID");

        // IOS.
        private static readonly string InterstitialId_iOS = AppId + (Debug.isDebugBuild
            ? "/4411468910"
            : "/RELEASE_IOS_INTERSTITIAL_ID");

        // Android.
        private static readonly string RewardVideoId_Android = AppId + (Debug.isDebugBuild
            ? "/5224354917"
            : "/RELEASE_ANDROID_REWARD_VIDEO_ID");

        // IOS.
        private static readonly string RewardVideoId_iOS = AppId + (Debug.isDebugBuild
            ? "/1712485313"
            : "/RELEASE_IOS_REWARD_VIDEO_ID");

        /// <summary>
        /// All setup happens in the constructor, so creating an instance has SDK side effects.
        /// AdMob creates one per network instance. On platforms other than iPhone and Android, such
        /// as the editor, SDK initialization is skipped.
        /// </summary>
        public GoogleAds()
        {
            // iOSアプリケーションはバックグラウンドにいるときRewardVideoAdsが中断する可能性があります.
            // この呼び出しは、バックグラウンドでのアプリの動作がRewardVideoの動作を一時中断しない事ができる.
            //  - (void)setiOSAppPauseOnBackground:(BOOL)pause;
            MobileAds.SetiOSAppPauseOnBackground(true);

            // アプリケーションはテストのために広告をロードする必要があり.
            //  - (void)start;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                MobileAds.Initialize(AppId_iOS);
            else if (Application.platform == RuntimePlatform.Android) MobileAds.Initialize(AppId_Android);

            // The banner is not requested here. BannerAd requests a new view on each show, so no
            // banner loads before one is asked for.
            Banner = new BannerAd(BannerId_iOS, BannerId_Android);

            Interstitial = new InterstitialAd(InterstitialId_iOS, InterstitialId_Android);
            // The interstitial and reward video start loading right away. Their IsLoaded flags,
            // which AdMob reports as readiness, can then turn true before any show call.
            Interstitial.Request();

            RewardVideo = new RewardVideoAd(RewardVideoId_iOS, RewardVideoId_Android);
            RewardVideo.Request();
        }

        #region Property

        /// <summary>
        /// バナー広告.
        /// </summary>
        public BannerAd Banner { get; }

        /// <summary>
        /// インタースティシャル広告.
        /// </summary>
        public InterstitialAd Interstitial { get; }

        /// <summary>
        /// リワードビデオ広告.
        /// </summary>
        public RewardVideoAd RewardVideo { get; }

        #endregion
    }
}
