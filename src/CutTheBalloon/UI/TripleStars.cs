/*
 * Shows a star rating as a row of toggles and can play a staggered twinkle over the earned stars.
 * StarsProperty drives both. Each value turns on the first N toggles, and the twinkle sequence
 * reads its current value on every tick to know when to stop.
 */
using CutTheBalloon.Audio;
using PrimeFramework.Audio;
using PrimeFramework.Audio.Config;
using PrimeFramework.DI;
using System;
using System.Collections.Generic;
using System.Linq;
using TapticPlugin;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CutTheBalloon.UI
{
    /// <summary>
    /// 獲得した星をトグルボタンで表示するクラス
    /// </summary>
    public class TripleStars : MonoBehaviour
    {
        [SerializeField] private List<Toggle> _starToggles = null;

        /// <summary>
        /// Starts at 3, so every star shows as on until a value is assigned.
        /// </summary>
        public IntReactiveProperty StarsProperty { get; } = new IntReactiveProperty(3);

        private void Start()
        {
            this.StarsProperty.Subscribe(star =>
            {
                // The toggle at list position i is on when i + 1 <= star, so a value of 2 turns on
                // the first two toggles and turns off the rest.
                this._starToggles.ForEach(t => t.isOn = ((this._starToggles.IndexOf(t) + 1) <= star));
            });
        }

        public IObservable<Unit> PlayTwinkleAnimationAsObservable()
        {
            // Every toggle must carry an Animator. The animators are collected in toggle order, so
            // index - 1 maps to the matching star.
            var twinkleAnimator = new List<Animator>();
            this._starToggles
                .ForEach(toggle => twinkleAnimator.Add(toggle.GetComponent<Animator>()));

            twinkleAnimator
                .ForEach(_ => _.SetTrigger("Off"));

            // The Scan counts 1, 2, 3 and so on at 0.25 s steps. With 2 stars, twinkles fire at
            // 0.25 s and 0.5 s, and the stream completes at 0.75 s when the count 3 fails
            // TakeWhile. With 0 stars it completes on the first tick.
            return Observable.Interval(TimeSpan.FromSeconds(0.25f))
                .Select(_ => 1)
                .Scan(0, (index, step) => index + step)
                .TakeWhile(index => index <= this.StarsProperty.Value)
                .Do(index =>
                {
                    twinkleAnimator[index - 1].SetTrigger("Twinkle");
                    // The sound and the optional medium haptic follow each twinkle 0.25 s later.
                    // These timers are bound to this object, not to the returned stream.
                    Observable.Timer(TimeSpan.FromSeconds(0.25f))
                        .Subscribe(_ =>
                        {
                            this.GetManager<Sound>().SePlayer.Play(SourceType.Se.Star, 0.0f);

                            if (TapticManager.IsSupport() && this.GetManager<SoundSetting>().IsVibrationEnable)
                            {
                                TapticManager.Impact(ImpactFeedback.Medium);
                            }
                        })
                        .AddTo(this);
                })
                .AsUnitObservable();
        }
    }
}
