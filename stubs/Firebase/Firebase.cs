// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Analytics): records and logs what it is given, no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }
}

namespace Firebase.Analytics
{
    /// <summary>Firebase Analytics; every logged event is kept in Logged as "name param=value".</summary>
    public static class FirebaseAnalytics
    {
        public const string EventLevelStart = "level_start";
        public const string EventLevelEnd = "level_end";
        public const string EventLevelUp = "level_up";
        public const string ParameterLevel = "level";

        /// <summary>Events logged so far, e.g. "level_end level=3". Cleared by Clear() and on EngineLoop.Reset.</summary>
        public static readonly List<string> Logged = new List<string>();
        public static bool CollectionEnabled { get; private set; }
        public static TimeSpan MinimumSessionDuration { get; private set; }
        public static TimeSpan SessionTimeoutDuration { get; private set; }

        static FirebaseAnalytics()
        {
            UnityEngine.EngineLoop.Resetting += Clear;
        }

        public static void Clear()
        {
            Logged.Clear();
            CollectionEnabled = false;
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled) { CollectionEnabled = enabled; }
        public static void SetMinimumSessionDuration(TimeSpan timeSpan) { MinimumSessionDuration = timeSpan; }
        public static void SetSessionTimeoutDuration(TimeSpan timeSpan) { SessionTimeoutDuration = timeSpan; }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            var entry = name + " " + parameterName + "=" + parameterValue;
            Logged.Add(entry);
            Debug.Log("[Analytics] Firebase " + entry);
        }
    }
}
