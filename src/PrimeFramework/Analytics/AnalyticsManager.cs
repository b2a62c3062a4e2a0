/*
 * Builds one KPI tool when hooked and hands it to a stage recorder and a purchase recorder, which
 * the rest of the game reaches through the properties. Application pause is forwarded to the same
 * tool.
 */
using PrimeFramework.DI;

namespace PrimeFramework.Analytics
{
    /// <summary>
    /// GameAnalyticを用いて、分析ツール.
    /// </summary>
    public class AnalyticsManager : BaseManager
    {
        private IKpiTool _kpiTool;

        // 初期化をしています.
        protected override void Hooked()
        {
            // Until this runs, both record properties are null and OnApplicationPause would throw
            // on the null tool.
            _kpiTool = new KpiTool();
            StageRecord = new StageRecord(_kpiTool);
            PurchaseRecord = new PurchaseRecord(_kpiTool);
        }

        /// <summary>
        /// レベルデータ.
        /// </summary>
        public StageRecord StageRecord { get; private set; }

        /// <summary>
        /// 課金処理記録.
        /// </summary>
        public PurchaseRecord PurchaseRecord { get; private set; }

        /// <summary>
        /// バックグラウンドへ移動.
        /// </summary>
        /// <param name="pauseStatus"></param>
        public void OnApplicationPause(bool pauseStatus)
        {
            _kpiTool.OnApplicationPause(pauseStatus);
        }
    }
}
