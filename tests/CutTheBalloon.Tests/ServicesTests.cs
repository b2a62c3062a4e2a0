/*
 * Checks the ad, analytics, store and sound services that the container binds, using test versions
 * of the vendor SDKs that record what they show or log. Ads are routed through AdManager, whose
 * distributor picks a network by weight and falls back when a network cannot load. Run subscribes
 * to an observable, waits half a second of host time, and returns how many values and which error
 * came back, so each test checks outcomes rather than timing. The last tests show that store
 * purchases, saved settings and the sound players respect approval flags and switches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CutTheBalloon.Audio;
using Example;
using PrimeFramework.Ads;
using PrimeFramework.Analytics;
using PrimeFramework.Audio;
using PrimeFramework.Audio.Config;
using PrimeFramework.DI;
using PrimeFrameworkExternal.Purchase;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace CutTheBalloon.Tests
{
    public class ServicesTests : GameTest
    {
        /// <summary>
        /// Binding the manager starts the networks loading; the short wait lets them finish before
        /// any show call.
        /// </summary>
        private static AdManager LoadedAds()
        {
            var ads = Container.BindToManager<AdManager>();
            Host.Wait(0.2f);
            return ads;
        }

        /// <summary>
        /// Weights are set for Android, the platform these tests run as; 0 and 100 send every
        /// request to one network.
        /// </summary>
        private static void Weigh(AdManager ads, int appLovin, int adMob)
        {
            ads.Distributor.DistributionConfig = new DistributionConfig("Android", new List<DistributionRatio>
            {
                new DistributionRatio("AppLovin", appLovin),
                new DistributionRatio("AdMob", adMob)
            });
        }

        /// <summary>
        /// Only values and an error are recorded; completion is not, so a source that ends quietly
        /// returns count 0 and no error.
        /// </summary>
        private static (int count, Exception error) Run<T>(IObservable<T> source)
        {
            var result = (count: 0, error: (Exception)null);
            source.Subscribe(_ => result.count++, e => result.error = e);
            Host.Wait(0.5f);
            return result;
        }

        [Fact]
        public void AdsGoToTheNetworkDrawnByWeightAndFallThroughOnFailure()
        {
            var ads = LoadedAds();
            Weigh(ads, 0, 100);
            Assert.Equal(1, Run(ads.ShowInterstitialAsObservable()).count);
            Assert.Equal(new[] { "interstitial" }, GoogleMobileAds.Api.MobileAds.Shown);
            Assert.Empty(AppLovin.Shown);

            // AppLovin gets all the weight but fails to load, so the banner goes to AdMob and the
            // call ends without an error.
            AppLovin.FailLoads = true;
            Weigh(ads, 100, 0);
            Assert.Null(Run(ads.ShowBannerAsObservable(true)).error);
            Assert.Empty(AppLovin.Shown);
            Assert.Contains("banner", GoogleMobileAds.Api.MobileAds.Shown);
        }

        [Fact]
        public void AdMobLoadsItsNextInterstitialWhenOneCloses()
        {
            var ads = LoadedAds();
            Weigh(ads, 0, 100);
            // The first interstitial is shown and closed; AdMob must have its next one loaded so
            // the second show also succeeds.
            Run(ads.ShowInterstitialAsObservable());
            Assert.Equal(1, Run(ads.ShowInterstitialAsObservable()).count);
            Assert.Equal(new[] { "interstitial", "interstitial" }, GoogleMobileAds.Api.MobileAds.Shown);
        }

        [Fact]
        public void AdMobLoadsTheUnitsOfTheDevicesPlatform()
        {
            var loads = new List<string>();
            Action<LogType, string> record = (_, message) => { if (message.StartsWith("[Ads] AdMob loads unit")) loads.Add(message); };
            Debug.Logged += record;
            // The platform is switched to iPhone for this run only and set back to Android in
            // finally, so later tests see Android again.
            Application.platform = RuntimePlatform.IPhonePlayer;
            try
            {
                var ads = LoadedAds();
                Weigh(ads, 0, 100);
                Run(ads.ShowBannerAsObservable(true));
            }
            finally
            {
                Application.platform = RuntimePlatform.Android;
                Debug.Logged -= record;
            }
            // Three unit loads are logged, and every one names an iOS unit.
            Assert.Equal(3, loads.Count);
            Assert.All(loads, load => Assert.Contains("_IOS_", load));
        }

        [Fact]
        public void NoReadyNetworkIsNotDistributable()
        {
            // Both networks fail to load, so no network can take the request and each ad type
            // returns its own error.
            AppLovin.FailLoads = true;
            GoogleMobileAds.Api.MobileAds.FailLoads = true;
            var ads = LoadedAds();
            Assert.Equal("NotDistributableInterstitial", Run(ads.ShowInterstitialAsObservable()).error.Message);
            Assert.Equal("NotDistributableRewardMovie", Run(ads.ShowRewardMovieAsObservable()).error.Message);
        }

        [Fact]
        public void FrequencyCapSkipsIntervalMinusOneRequestsPerKey()
        {
            var ads = LoadedAds();
            // With interval 3, the first two requests under the key are skipped and the third is
            // shown, giving 0, 0, 1 twice across six calls.
            var cap = new FrequencyCap { Key = "NextStage", Intarval = 3 };
            var shown = Enumerable.Range(0, 6).Select(_ => Run(ads.ShowInterstitialAsObservable(cap)).count).ToArray();
            Assert.Equal(new[] { 0, 0, 1, 0, 0, 1 }, shown);
            // Counting is per key: a new key with interval 1 shows on its first request.
            Assert.Equal(1, Run(ads.ShowInterstitialAsObservable(new FrequencyCap { Key = "Other", Intarval = 1 })).count);
        }

        [Fact]
        public void RewardVideoCompletesThroughTheBoundAdManager()
        {
            var ads = LoadedAds();
            Assert.True(ads.CanShowRewardMovie);
            var (count, error) = Run(ads.ShowRewardMovieAsObservable());
            Assert.Null(error);
            Assert.Equal(1, count);
        }

        [Fact]
        public void AnAppLovinVideoClosedWithoutApprovalFailsAfterAnApprovedOne()
        {
            // AdMob fails to load, so AppLovin serves these videos; the first one is approved and
            // emits one value.
            GoogleMobileAds.Api.MobileAds.FailLoads = true;
            var ads = LoadedAds();
            Assert.Equal(1, Run(ads.ShowRewardMovieAsObservable()).count);

            var video = ads.ShowRewardMovieAsObservable();
            // The hidden-without-reward event reaches the AppLovin component before the second
            // video is subscribed; the video then fails with that event's name and emits nothing.
            UnityEngine.Object.FindObjectOfType<PrimeFramework.Ads.Networks.Vendors.AppLovinAd>().SendMessage("onAppLovinEventReceived", "HIDDENREWARDED");
            var (count, error) = Run(video);
            Assert.Equal(0, count);
            Assert.Equal("HIDDENREWARDED", error.Message);
        }

        [Fact]
        public void LevelEventsReachBothVendors()
        {
            var stage = Container.BindToManager<AnalyticsManager>().StageRecord;
            stage.LevelStart(3);
            stage.LevelFail(3);
            stage.LevelComplete(3);

            // Each call gives one progression event in GameAnalytics and one Firebase event;
            // completing level 3 logs level_up with level 4.
            Assert.Equal(new[] { "Progression:Start:Level 3", "Progression:Fail:Level 3", "Progression:Complete:Level 3" },
                GameAnalyticsSDK.GameAnalytics.Events);
            Assert.Equal(new[] { "level_start level=3", "level_end level=3", "level_up level=4" },
                Firebase.Analytics.FirebaseAnalytics.Logged);
        }

        [Fact]
        public void StoreSellsTheProductListOnlyWhenPaid()
        {
            var purchase = Container.BindToManager<PurchaseManager>();
            IPurchaseAccessGetter access = null;
            // The access object arrives through an observable, so the test waits before it uses
            // it.
            purchase.PurchaseManage.LocalAccess.Subscribe(a => access = a);
            Host.Wait(0.1f);
            var infos = access.LocalPurchaseRouter.ProductInfos();
            Assert.Equal("$0.99", access.LocalPurchaseRouter.ProductCollection.WithID(infos[0].productId).metadata.localizedPriceString);

            // Without approved payments, a purchase fails with the decline error and restore
            // reports false.
            Assert.Equal("UnityIAP_Purchase_PaymentDeclined", Run(access.Buyer.PurchaseAsObservable(infos[0].productId)).error.Message);
            var restored = true;
            access.Restore.RestoreAsObservable().Subscribe(r => restored = r);
            Host.Wait(0.1f);
            Assert.False(restored);

            StandardPurchasingModule.TestPaymentsApproved = true;
            string bought = null;
            // With approval, the purchase emits the product id it bought.
            access.Buyer.PurchaseAsObservable(infos[0].productId).Subscribe(id => bought = id);
            Host.Wait(0.1f);
            Assert.Equal(infos[0].productId, bought);

            Container.BindToManager<AnalyticsManager>().PurchaseRecord.Purchase(bought, access.LocalPurchaseRouter.ProductCollection.WithID(bought));
            // The business event carries the $0.99 price as 99 in cents, along with the product
            // type and id.
            Assert.Contains(GameAnalyticsSDK.GameAnalytics.Events, e => e.StartsWith("Business:USD:99:consumable:orb_pack_1"));
        }

        [Fact]
        public void AdRemovalAndSoundSettingsSurviveANewRun()
        {
            // Both values are set in the first run and read again after NewRun; BGM was never
            // changed, so it stays on.
            Container.BindToManager<PurchaseManager>().IsAdRemoved = true;
            var setting = Container.BindToManager<SoundSetting>();
            setting.Se.Enable.Value = false;
            setting.Save();

            NewRun();
            Assert.True(Container.BindToManager<PurchaseManager>().IsAdRemoved);
            Assert.False(Container.BindToManager<SoundSetting>().Se.Enable.Value);
            Assert.True(Container.BindToManager<SoundSetting>().Bgm.Enable.Value);
        }

        [Fact]
        public void PlayersObeyTheSoundSettings()
        {
            var sound = Container.BindToManager<Sound>();
            var sources = sound.GetComponents<AudioSource>();
            sound.SePlayer.Play(SourceType.Se.OK);
            Host.Wait(0.1f);
            // OneShots records each one-shot clip; playing OK gives exactly one.
            Assert.Equal("OK", sources.SelectMany(s => s.OneShots).Single().name);

            var setting = Container.BindToManager<SoundSetting>();
            setting.Se.Enable.Value = false;
            // With SE off, Cut is not played, so the one-shot list stays at one; with BGM off,
            // Play starts no music.
            sound.SePlayer.Play(SourceType.Se.Cut);
            setting.Bgm.Enable.Value = false;
            sound.BgmPlayer.Play(SourceType.BgmEnum.Main, 0.9f);
            Host.Wait(0.1f);
            Assert.Single(sources.SelectMany(s => s.OneShots));
            Assert.DoesNotContain(sources, s => s.isPlaying);

            // Once BGM is back on, the same call plays Main at the requested 0.9 volume.
            setting.Bgm.Enable.Value = true;
            sound.BgmPlayer.Play(SourceType.BgmEnum.Main, 0.9f);
            Assert.Contains(sources, s => s.isPlaying && s.clip.name == "Main" && s.volume == 0.9f);
        }
    }
}
