/*
 * Polls the object's viewport position every 50 ms and, once it leaves the screen, marks it dead
 * and publishes FailureEvent with this object.
 */
using System;
using CutTheBalloon.Event;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Gimmick {
    /// <summary>
    /// 死亡時のロジックを記載
    /// </summary>
    public class DeadBehaviour : MonoBehaviour {
        private readonly BoolReactiveProperty _isDead = new BoolReactiveProperty(false);


        private void Start() {
            _isDead.Subscribe(isDead => {
                if (isDead) {
                    GameEvent.FailureEvent.Publish(gameObject);
                }
            });

            // Once _isDead is true the Where filter drops every later tick, so the failure is
            // published at most once per object.
            Observable.Interval(TimeSpan.FromMilliseconds(50))
                .Where(_ => !_isDead.Value)
                .Subscribe(_ => {
                    if (!Camera.main) {
                        return;
                    }

                    Vector3 viewportPoint = Camera.main.WorldToViewportPoint(transform.position);
                    // A 5% margin applies on the left, right and bottom; the top edge is not
                    // checked, so objects may rise off-screen without failing.
                    if (viewportPoint.x < -0.05f || viewportPoint.x > 1.05f || viewportPoint.y < -0.05f) {
                        _isDead.SetValueAndForceNotify(true);
                    }
                }).AddTo(this);
        }
    }
}
