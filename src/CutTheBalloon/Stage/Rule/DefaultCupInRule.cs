/*
 * Clear rule that treats the first cup-in event as clearing the stage, reduced to a single Unit
 * signal.
 */
using System;
using CutTheBalloon.Event;
using PrimeFramework.Event;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Stage.Rule
{
    public class DefaultCupInRule : MonoBehaviour ,IRule
    {
        /// <summary>
        /// Has no setter or initializer, so it is always false.
        /// </summary>
        public bool Prioritize { get; }

        public IObservable<Unit> ClearEvent => GameEvent.CupInEvent.ReceiveAsObservable
                .Take(1)
                .AsUnitObservable();
    }
}
