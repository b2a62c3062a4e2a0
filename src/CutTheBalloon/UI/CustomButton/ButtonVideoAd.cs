/*
 * Exposes a click stream for the reward-video button. Each click plays the OK sound, stops the
 * music and shows a reward movie. When the movie stream ends, main music restarts and the button
 * stays clickable only if another movie can be shown. Start hides the button when no movie is
 * available. This class never subscribes to the stream itself.
 */
#region

using System;
using CutTheBalloon.Audio;
using PrimeFramework.Ads;
using PrimeFramework.Audio;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

#endregion

// ReSharper disable once CheckNamespace
namespace CutTheBalloon.UI.CustomButton
{
    [RequireComponent(typeof(Button))]
    public class ButtonVideoAd : MonoBehaviour
    {
        [SerializeField] private Button _btnVideoAd;

        /// //////////////////////////////////////////////////
        /// public
        /// //////////////////////////////////////////////////
        public IObservable<Unit> OnClickVideoAdAsObservable => _btnVideoAd.OnClickAsObservable()
            .Do(_ =>
            {
                this.GetManager<Sound>().SePlayer.Play(SourceType.Se.OK);
                this.GetManager<Sound>().BgmPlayer.Stop();
            })
            .SelectMany(_ =>
                this.GetManager<AdManager>().ShowRewardMovieAsObservable(null).CatchIgnore()
                    .DoOnCompleted(() =>
                    {
                        this.GetManager<Sound>().BgmPlayer.Play(SourceType.BgmEnum.Main, 0.9f);
                        _btnVideoAd.interactable = this.GetManager<AdManager>().CanShowRewardMovie;
                    })
            );

        /// //////////////////////////////////////////////////
        /// unity event method
        /// //////////////////////////////////////////////////
        private void Start()
        {
            // Checked once at Start; afterwards only the completion handler above changes the
            // button's state.
            gameObject.SetActive(this.GetManager<AdManager>().CanShowRewardMovie);
        }
    }
}
