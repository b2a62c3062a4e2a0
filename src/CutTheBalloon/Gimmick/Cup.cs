/*
 * Publishes a countdown on CupInEvent while an object tagged CupInObject stays inside the cup's
 * trigger. Each enter starts a new one-second timer, and the matching exit tag ends it through
 * TakeUntil.
 */
using System;
using CutTheBalloon.Event;
using UniRx;
using UnityEngine;
using UniRx.Triggers;

namespace CutTheBalloon.Gimmick {
    public class Cup : MonoBehaviour {
        private const string Tag = "CupInObject";

        private const int Tick = 1;
        private const int DefaultCountDownTime = 0;

        private void Start() {
            this.OnTriggerEnter2DAsObservable()
                .Where(d => d.CompareTag(Tag))
                .Subscribe(_ => {
                    CreateCountDownObservable()
                        .TakeUntil(this.OnTriggerExit2DAsObservable()
                            .Where(d => d.CompareTag(Tag)))
                        .Subscribe(i => {
                            GameEvent.CupInEvent.Publish(i);
                        });
                });
        }

        /// <summary>
        /// Counts down from countTime once per Tick second and stops after zero. With countTime 3
        /// it emits 3, 2, 1, 0; with the default 0 it emits 0 once, right away, then the -1 value
        /// fails TakeWhile and the stream completes.
        /// </summary>
        private IObservable<int> CreateCountDownObservable(int countTime = DefaultCountDownTime) {
            return Observable.Timer(TimeSpan.FromSeconds(DefaultCountDownTime), TimeSpan.FromSeconds(Tick))
                .Select(x => (int)(countTime - x))
                .TakeWhile(x => x > -1);
        }
    }
}
