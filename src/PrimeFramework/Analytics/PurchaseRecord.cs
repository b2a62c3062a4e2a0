/*
 * Passes purchase reports straight to the KPI tool it was built with; isConsumable defaults to
 * true, so non-consumables must pass false.
 */
using UnityEngine.Purchasing;

namespace PrimeFramework.Analytics
{
    /// <summary>
    /// 購入記録.
    /// </summary>
    public class PurchaseRecord
    {
        private readonly IKpiTool _kpiTool;

        public PurchaseRecord(IKpiTool kpiTool)
        {
            _kpiTool = kpiTool;
        }

        /// <summary>
        /// 課金処理.
        /// </summary>
        public void Purchase(string id, Product product, bool isConsumable = true)
        {
            _kpiTool.Purchase(id, product, isConsumable);
        }
    }
}
