using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace PrimeFramework.Analytics
{
    /// <summary>
    /// What the records call: the analytics events of the game.
    /// </summary>
    public interface IKpiTool : IGameStatus, IPurchase
    {
        void FirstTimeExperience(string name, string param = null);
        void OnApplicationPause(bool pauseStatus);
    }

    /// <summary>
    /// An analytics vendor, set up once when the tool is made.
    /// </summary>
    public interface IAnalyticsVendor
    {
        void Initialize();
    }

    public interface IGameStatus
    {
        void LevelStart(int level);
        void LevelFail(int level);
        void LevelComplete(int level);
    }

    public interface IPurchase
    {
        void Purchase(string id, Product product, bool isConsumable = true);
    }

    /// <summary>
    /// Fans every event out to the vendors that record that kind of event.
    /// </summary>
    public class KpiTool : IKpiTool
    {
        private readonly List<IAnalyticsVendor> _vendors = new List<IAnalyticsVendor>
        {
            new GameAnalytics(),
            new Firebase()
        };

        public KpiTool()
        {
            _vendors.ForEach(vendor => vendor.Initialize());
        }

        /// <summary>
        /// No vendor records first-time experiences or pauses.
        /// </summary>
        public void FirstTimeExperience(string name, string param = null)
        {
        }

        public void OnApplicationPause(bool pauseStatus)
        {
        }

        public void LevelStart(int level)
        {
            ForEach<IGameStatus>(vendor => vendor.LevelStart(level));
        }

        public void LevelFail(int level)
        {
            ForEach<IGameStatus>(vendor => vendor.LevelFail(level));
        }

        public void LevelComplete(int level)
        {
            ForEach<IGameStatus>(vendor => vendor.LevelComplete(level));
        }

        public void Purchase(string id, Product product, bool isConsumable = true)
        {
            ForEach<IPurchase>(vendor => vendor.Purchase(id, product, isConsumable));
        }

        private void ForEach<T>(System.Action<T> action)
        {
            foreach (var vendor in _vendors)
            {
                if (vendor is T target) action(target);
            }
        }
    }
}
