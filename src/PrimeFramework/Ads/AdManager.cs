/*
 * Gates interstitial ads by counting calls and passes every ad request on to an AdDistributor.
 * InstallBindings creates the distributor and resets the shared countdown, so it must run before
 * any property or Show method, since they all dereference Distributor. The string overload uses
 * one shared countdown, while the FrequencyCap overload keeps a separate countdown per key in
 * FrequencyCapDictionary. A skipped request returns an empty observable that completes without
 * emitting a value.
 */
using System;
using System.Collections.Generic;
using PrimeFramework.DI;
using UniRx;

namespace PrimeFramework.Ads
{
    public sealed class AdManager : BaseManager, IAdDisplay
    {
        const int INTERSTITIAL_FREQUENCY = 1;

        /// <summary>
        /// Set the frequency of ads to be delivered
        /// 1->always, 2->1/2.
        /// ３->1/３,４->1/４
        /// </summary>
        int _interstitalFrequency = INTERSTITIAL_FREQUENCY;

        public Dictionary<string, int> FrequencyCapDictionary = new Dictionary<string, int>();

        public AdManager()
        {
        }

        public AdDistributor Distributor { get; private set; }

        public bool CanShowInterstitial
        {
            get { return Distributor.CanShowInterstitial; }
        }

        public bool CanShowRewardMovie
        {
            get { return Distributor.CanShowRewardMovie; }
        }

        public IObservable<Unit> ShowBannerAsObservable(bool isShow)
        {
            return Distributor.ShowBannerAsObservable(isShow);
        }
        
        /// <summary>
        /// 各画面遷移毎にフリークエンシーのカウントを行う
        /// 初期値は1であり、初回表示までの遷移回数を表す
        /// </summary>
        public IObservable<Unit> ShowInterstitialAsObservable(string placement = null)
        {
            // With the countdown at 1, it drops to 0 and the ad shows, so with this constant every
            // call shows.
            _interstitalFrequency--;
            if (_interstitalFrequency > 0)
                return Observable.Empty<Unit>();

            _interstitalFrequency = INTERSTITIAL_FREQUENCY;
            return Distributor.ShowInterstitialAsObservable(placement);
        }
        
        public IObservable<Unit> ShowInterstitialAsObservable(FrequencyCap frequencyCap)
        {
            // The first call for a key seeds its countdown with Intarval, and later calls ignore a
            // changed Intarval until the reset below. With Intarval 3, the stored 3 becomes 2 and
            // is skipped, then 1 is skipped, then 0 shows and resets to 3, so every third call
            // shows. An Intarval of 0 or 1 shows every time.
            if (!FrequencyCapDictionary.ContainsKey(frequencyCap.Key))
            {
                FrequencyCapDictionary.Add(frequencyCap.Key, frequencyCap.Intarval);
            }
            var intarval = FrequencyCapDictionary[frequencyCap.Key];
            intarval--;

            if (0 < intarval)
            {
                FrequencyCapDictionary[frequencyCap.Key] = intarval;
                return Observable.Empty<Unit>();
            }

            FrequencyCapDictionary[frequencyCap.Key] = frequencyCap.Intarval;
            // The key also serves as the placement name.
            return Distributor.ShowInterstitialAsObservable(frequencyCap.Key);
        }

        public IObservable<Unit> ShowRewardMovieAsObservable(string placement = null)
        {
            return Distributor.ShowRewardMovieAsObservable(placement);
        }

        protected override void InstallBindings(ModuleInject inject)
        {
            base.InstallBindings(inject);
            //各プラットフォーム毎のディストリビュータを立ち上げる
            Distributor = new AdDistributor(Platform.Android);
            //フリークエンシーの初期化
            _interstitalFrequency = INTERSTITIAL_FREQUENCY;
        }

        protected override void SetupLifeCycle(Scope scope)
        {
            base.SetupLifeCycle(scope);
            scope.DontDestroy();
        }
    }

    public class FrequencyCap
    {
        public string Key;
        public int Intarval;
    }
}
