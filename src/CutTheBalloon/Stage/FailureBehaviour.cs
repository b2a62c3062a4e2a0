/*
 * Ends the round as a game over whenever a failure event with the Failure key arrives, listening
 * from Start until this component is destroyed.
 */
using CutTheBalloon.Event;
using UniRx;

namespace CutTheBalloon.Stage
{
    using UnityEngine;

    public class FailureBehaviour : MonoBehaviour
    {
        [SerializeField] private GameSequence _gameSequence;

        private void Start()
        {
            GameEvent.FailureEvent.ReceiveAsObservable
                .Where(anchor => anchor.Key == GameEvent.EventEnum.Failure)
                .Subscribe(anchor =>
                {
                    _gameSequence.GameOver();
                })
                .AddTo(this);
        }
    }
}
