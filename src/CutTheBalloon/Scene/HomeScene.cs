/*
 * On start, shows a banner ad unless ad removal has been bought, initializes GameAnalytics,
 * fetches the analytics manager and starts the main background music. The ad request is fire and
 * forget: its result is subscribed to but not handled.
 */
namespace CutTheBalloon.Scene
{
    using CutTheBalloon.Audio;
    using PrimeFramework.Ads;
    using PrimeFramework.Analytics;
    using PrimeFramework.Audio;
    using PrimeFramework.DI;
    using System;
    using UniRx;
    using UnityEngine;

    /// <summary>  
    /// ホーム画面のシーン
    /// </summary>
    public class HomeScene : SceneBase
    {
        #region MonoBehaviour Members
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Start()
        {
            // 広告を除去しているのかどうか
            var isAdRemove = this.GetManager<PrimeFrameworkExternal.Purchase.PurchaseManager>().IsAdRemoved;

            // 広告を除去していない場合
            if (!isAdRemove)
            {
                // 広告を表示
                this.GetManager<AdManager>().ShowBannerAsObservable(true).Subscribe();

            }

            GameAnalyticsSDK.GameAnalytics.Initialize();

            this.GetManager<AnalyticsManager>();

            // The main BGM track starts with 0.9f as the second argument to Play.
            this.GetManager<Sound>().BgmPlayer.Play(SourceType.BgmEnum.Main, 0.9f);
        }
        #endregion
    }
}
