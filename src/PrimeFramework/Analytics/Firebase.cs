/*
 * Sends level events to Firebase Analytics: a start event, and on completion both a level-end and
 * a level-up event. Failures and Initialize do nothing here.
 */
namespace PrimeFramework.Analytics
{
    /// <summary>
    /// FireBaseを用いて、分析ツール.
    /// </summary>
    public class Firebase : IAnalyticsVendor, IGameStatus
    {
        public void Initialize()
        {
        }
        
        public void LevelStart(int level)
        {
            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(
                global::Firebase.Analytics.FirebaseAnalytics.EventLevelStart,
                global::Firebase.Analytics.FirebaseAnalytics.ParameterLevel, level);
        }

        public void LevelFail(int level)
        {
            // Firebaseでは、分析しません.
        }

        public void LevelComplete(int level)
        {
            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(
                global::Firebase.Analytics.FirebaseAnalytics.EventLevelEnd,
                global::Firebase.Analytics.FirebaseAnalytics.ParameterLevel, level);
            // Level-up reports the level being moved to, so completing level 4 logs level end 4,
            // then level up 5.
            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(
                global::Firebase.Analytics.FirebaseAnalytics.EventLevelUp,
                global::Firebase.Analytics.FirebaseAnalytics.ParameterLevel, level + 1);
        }
    }
}
