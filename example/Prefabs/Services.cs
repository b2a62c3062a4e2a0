/*
 * Registers the ad and analytics manager prefabs, each a manager with one companion component, and
 * fills UnityPurchasing.Catalog with a price string per product id. The ids are the keys that
 * purchase code looks up, so a product left out here has no price entry.
 */
using PrimeFramework.Ads;
using PrimeFramework.Ads.Networks.Vendors;
using PrimeFramework.Analytics;
using UnityEngine.Purchasing;

namespace Example
{
    internal static partial class Prefabs
    {
        /// <summary>
        /// The ad and analytics managers with their hooks, and the store's price list.
        /// </summary>
        private static void RegisterServices()
        {
            Build.Prefab("Managers/AdManager", root =>
            {
                root.AddComponent<AdManager>();
                root.AddComponent<AppLovinAd>();
            });
            Build.Prefab("Managers/AnalyticsManager", root =>
            {
                root.AddComponent<AnalyticsManager>();
                root.AddComponent<KpiTools>();
            });
            UnityPurchasing.Catalog["orb_pack_1"] = "$0.99";
            UnityPurchasing.Catalog["orb_pack_2"] = "$2.99";
            UnityPurchasing.Catalog["orb_pack_3"] = "$4.99";
            UnityPurchasing.Catalog["orb_pack_4"] = "$8.99";
            UnityPurchasing.Catalog["remove_ads"] = "$2.99";
        }
    }
}
