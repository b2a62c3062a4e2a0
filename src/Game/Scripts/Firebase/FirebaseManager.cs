/*
 * Turns on Firebase Analytics collection and sets its session durations once, when this manager's
 * bindings are installed. It then reports completion through a boolean reactive flag that other
 * code can observe.
 */
using System;
using Firebase;
using PrimeFramework.DI;
using UniRx;
using UnityEngine;

namespace Game.Scripts.Firebase
{
    /// <summary>
    /// Firebaseの通信をしています.
    /// </summary>
    public sealed class FirebaseManager : BaseManager
    {
        private readonly BoolReactiveProperty _firebaseInitialized = new BoolReactiveProperty(false);
        private DependencyStatus _dependencyStatus = DependencyStatus.UnavailableOther;

        /// <summary>
        /// Backed by a BoolReactiveProperty, so a subscriber gets the current value at once and
        /// then every later notification.
        /// </summary>
        public IObservable<bool> InitializAsObservable => _firebaseInitialized;

        /// <summary>
        /// 初期化.
        /// </summary>
        protected override void InstallBindings(ModuleInject inject)
        {
            base.InstallBindings(inject);
            InitializeFirebase();
        }

        // Firebaseを初期化.
        private void InitializeFirebase()
        {
            // 既にFirebaseがinitializedしている場合は抜ける.
            if (_firebaseInitialized.Value) return;

            // Enable data collection.
            Debug.Log("Enabling data collection.");
            global::Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

            // Set user properties.
            Debug.Log("Set user properties.");

            // Set default session duration values.
            global::Firebase.Analytics.FirebaseAnalytics.SetMinimumSessionDuration(new System.TimeSpan(0, 0, 10));
            // A session needs at least 10 seconds of engagement, and 30 minutes of inactivity ends
            // it.
            global::Firebase.Analytics.FirebaseAnalytics.SetSessionTimeoutDuration(new System.TimeSpan(0, 30, 0));
            
            // Marks initialization done and pushes true to observers; later calls then return at
            // the guard above.
            _firebaseInitialized.SetValueAndForceNotify(true);
        }
    }
}
