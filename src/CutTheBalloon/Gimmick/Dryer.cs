/*
 * Runs the dryer's AreaEffector2D only while its TouchUnit is pressed. A press turns the effector
 * on, a release turns it off, and a held press changes nothing. The effector starts disabled so no
 * force applies before the first touch.
 */
using System;
using PrimeFramework.Gesture;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Gimmick {
    public class Dryer : MonoBehaviour {
        [SerializeField]
        private TouchUnit _touchUnit;
        [SerializeField]
        private AreaEffector2D _areaEffector2D;

        private void Start() {
            _areaEffector2D.enabled = false;
            _touchUnit.PressEventSystem.OnPressEvent.Subscribe(tuple => {
                switch (tuple.Item1) {
                    case PressEventSystem.PressStateEnum.Down:
                        _areaEffector2D.enabled = true;
                        break;
                    case PressEventSystem.PressStateEnum.StayPress:
                        break;
                    case PressEventSystem.PressStateEnum.Up:
                        _areaEffector2D.enabled = false;
                        break;
                    default:
                        // Any press state other than the three listed throws.
                        throw new ArgumentOutOfRangeException();
                }
            }).AddTo(this);
        }
    }
}
