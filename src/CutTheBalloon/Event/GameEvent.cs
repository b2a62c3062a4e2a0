/*
 * Declares the game's shared event channels as static AnchorEvent instances, each tagged with one
 * EventEnum value and carrying its own payload type. Gimmicks publish on them and other components
 * subscribe, so these fields are global state that any scene object can reach.
 */
using PrimeFramework.Event;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Event {
    public static class GameEvent {
        public enum EventEnum {
            CupInTime,
            Slice2DCut,
            RopeCut,
            Cut,
            Failure,
            Restart,
        }

        public static readonly AnchorEvent<EventEnum, int> CupInEvent = new AnchorEvent<EventEnum, int>(EventEnum.CupInTime);
        public static readonly AnchorEvent<EventEnum, List<Slice2D>> SliceEvent = new AnchorEvent<EventEnum, List<Slice2D>>(EventEnum.Slice2DCut);
        public static readonly AnchorEvent<EventEnum, GameObject> RopeCut = new AnchorEvent<EventEnum, GameObject>(EventEnum.RopeCut);
        /// <summary>
        /// Carries no data: Balloon publishes it after a tap-triggered cut, and HintBehavior moves
        /// on to the next hint each time it arrives.
        /// </summary>
        public static readonly AnchorEvent<EventEnum, Unit> Cut = new AnchorEvent<EventEnum, Unit>(EventEnum.Cut);
        public static readonly AnchorEvent<EventEnum, GameObject> FailureEvent = new AnchorEvent<EventEnum, GameObject>(EventEnum.Failure);
        public static readonly AnchorEvent<EventEnum, Unit> RestartEvent = new AnchorEvent<EventEnum, Unit>(EventEnum.Restart);
    }
}
