/*
 * Turns slice and rope-cut events into Cut events, counting them only between completion of the
 * start state and completion of the gaming state.
 */
using System;
using CutTheBalloon.Event;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace CutTheBalloon.Stage
{
    public class CutBehavior : MonoBehaviour
    {
        private const float ThrottleTime = 0.1f;
        [SerializeField] private GameSequence _gameSequence;
        private bool _canCount;

        void Awake()
        {
            _gameSequence.StartState.Complete.AsObservable.Subscribe(o => _canCount = true);
            _gameSequence.GamingState.Complete.AsObservable.Subscribe(o => _canCount = false);
            // Cuts from either source within 0.1 s count once. The throttle runs before the
            // _canCount filter, so an event outside the counting window still opens a throttle
            // window.
            Observable.Merge(
                    GameEvent.SliceEvent.ReceiveAsObservable.Where(anchor => anchor.Key == GameEvent.EventEnum.Slice2DCut).AsUnitObservable(),
                    GameEvent.RopeCut.ReceiveAsObservable.Where(anchor => anchor.Key == GameEvent.EventEnum.RopeCut).AsUnitObservable())
                .ThrottleFirst(TimeSpan.FromSeconds(ThrottleTime))
                .Where(_ => _canCount)
                .Subscribe(_ => CutTheBalloon.Event.GameEvent.Cut.Publish(Unit.Default, true))
                .AddTo(this);
        }
    }
}
