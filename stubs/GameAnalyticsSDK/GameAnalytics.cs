// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): records and logs the events it is given, no network.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    /// <summary>GameAnalytics; events are kept in Events as "Progression:Start:Level 1" or
    /// "Business:USD:99:consumable:orb_10:vcCartType".</summary>
    public static class GameAnalytics
    {
        /// <summary>Events so far. Cleared by Clear() and on EngineLoop.Reset.</summary>
        public static readonly List<string> Events = new List<string>();
        public static bool Initialized { get; private set; }

        static GameAnalytics()
        {
            EngineLoop.Resetting += Clear;
        }

        public static void Clear()
        {
            Events.Clear();
            Initialized = false;
        }

        public static void Initialize()
        {
            if (!Initialized) Debug.Log("[Analytics] GameAnalytics initialized");
            Initialized = true;
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Record("Progression:" + progressionStatus + ":" + progression01);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId,
            string cartType, string receipt, string signature)
        {
            Record("Business:" + currency + ":" + amount + ":" + itemType + ":" + itemId + ":" + cartType);
        }

        private static void Record(string entry)
        {
            Events.Add(entry);
            Debug.Log("[Analytics] GameAnalytics " + entry);
        }
    }
}
