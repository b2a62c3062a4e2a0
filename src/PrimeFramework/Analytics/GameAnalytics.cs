/*
 * Reports level progress and purchases to the GameAnalytics SDK through a private static wrapper;
 * Initialize starts the SDK. Each level call becomes a progression event named after the level
 * number. A purchase becomes a Google Play business event, built from the product's currency and
 * price and from the receipt payload, which is parsed from JSON in two steps.
 */
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace PrimeFramework.Analytics
{
    /// <summary>
    /// GameAnalyticsを用いて、計測データを取得.
    /// -- LevelStart:{levelNum}
    /// -- LevelFail:{levelNum}
    /// -- LevelComplete:{levelNum}
    /// </summary>
    public class GameAnalytics : IAnalyticsVendor, IGameStatus, IPurchase
    {
        public void Initialize()
        {
            // 初期化.
            GameAnalyticsSDK.GameAnalytics.Initialize();
        }

        /// <summary>
        /// レベルの始まり.
        /// </summary>
        /// <param name="level"></param>
        public void LevelStart(int level)
        {
            GameAnalyticsWrapper.LevelState(GAProgressionStatus.Start, level);
        }

        /// <summary>
        /// レベルの失敗.
        /// </summary>
        /// <param name="level"></param>
        public void LevelFail(int level)
        {
            GameAnalyticsWrapper.LevelState(GAProgressionStatus.Fail, level);
        }

        /// <summary>
        /// レベルの完遂.
        /// </summary>
        /// <param name="level"></param>
        public void LevelComplete(int level)
        {
            GameAnalyticsWrapper.LevelState(GAProgressionStatus.Complete, level);
        }

        /// <summary>
        /// 課金処理.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="product"></param>
        /// <param name="isConsumable">消耗品 - true / 非消耗品 - false</param>
        public void Purchase(string id, Product product, bool isConsumable = true)
        {
            GameAnalyticsWrapper.Purchase(id, product, isConsumable);
        }

        /// <summary>
        /// GameAnalyticsを利用するレッパー.
        /// </summary>
        private static class GameAnalyticsWrapper
        {
            // 課金データ.
            internal static void Purchase(string id, Product product, bool isConsumable = true)
            {
                // Productの情報.
                // https://docs.unity3d.com/Manual/UnityIAPProductMetaData.html
                var receipt = product.receipt;
                // Parsing below expects Unity IAP's receipt layout, whose Payload field is itself
                // a JSON string holding, for Google Play, the purchase json and its signature; the
                // event is always sent as a Google Play one.
                var isoCurrencyCode = product.metadata.isoCurrencyCode;
                // Price in minor units: 1.99 becomes 199; decimal.ToInt32 drops any remaining
                // fraction, so 1.995 gives 199, and it throws OverflowException outside the int
                // range.
                var currencyAmount = decimal.ToInt32(product.metadata.localizedPrice * 100);

                // レシート.
                var storeReceipt = JsonUtility.FromJson<Receipt>(receipt);
                // Payloadを持つレシート.
                var payload = JsonUtility.FromJson<PayloadAndroid>(storeReceipt.Payload);


                // 課金記録.
                GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(
                    isoCurrencyCode,
                    currencyAmount,
                    isConsumable ? "consumable" : "nonconsumable",
                    id,
                    "vcCartType",
                    payload.json,
                    payload.signature
                );
            }

            // レベルデータ.
            internal static void LevelState(GAProgressionStatus status, int level)
            {
                // The event name is "Level " plus the number, so level 3 is reported as "Level 3".
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(status, "Level " + level);
            }
        }
    }
}
