/*
 * Builds a five-state machine for one stage: start, gaming, restart, game over and result. It
 * exposes each state's sequence read-only, so other components can attach work or watch its
 * signals. Awake creates the machine. Then, on every scene navigation, it unlocks the machine only
 * when the new scene is a stage, and requests Start. Start's Finaly moves the machine to Gaming,
 * and Gaming's Complete moves it to Result. GameOver and Restart are entered only through the
 * public methods.
 */
using System;
using System.Linq;
using CutTheBalloon.Event;
using PrimeFramework.DI;
using PrimeFramework.Procedure;
using PrimeFramework.Procedure.Scene;
using PrimeFramework.Procedure.Tfsm;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Stage
{
    public class GameSequence : MonoBehaviour
    {
        /// <summary>
        /// Created in Initialize during Awake, so GameOver and Restart must not be called before
        /// this object's Awake has run.
        /// </summary>
        Tfsm _tfsm;

        readonly State _startState = new State(false);
        readonly State _gamingState = new State(false);
        readonly State _restartState = new State(true);
        readonly State _gameOverState = new State(true);
        readonly State _resultState = new State(true);

        /// <summary>
        /// Each property casts the state's sequence to Sequence&lt;object, object&gt;. A sequence
        /// of another type would throw InvalidCastException here.
        /// </summary>
        public IReadOnlySequence<object, object> StartState
            => (Sequence<object, object>)_startState.Sequence;

        public IReadOnlySequence<object, object> GamingState
            => (Sequence<object, object>)_gamingState.Sequence;

        public IReadOnlySequence<object, object> RestartState
            => (Sequence<object, object>)_restartState.Sequence;

        public IReadOnlySequence<object, object> GameOverState
            => (Sequence<object, object>)_gameOverState.Sequence;

        public IReadOnlySequence<object, object> ResultState
            => (Sequence<object, object>)_resultState.Sequence;

        /// <summary>
        /// Keys under which AddState registers each State. ChangeState later addresses states by
        /// these same keys.
        /// </summary>
        enum GameEnum
        {
            Start,
            Gaming,
            Restart,
            GameOver,
            Result
        }

        /// <summary>
        /// Order matters: the machine must exist before states are added, and states must be
        /// registered before transitions that target them are subscribed. AddTo ties the machine's
        /// lifetime to this GameObject.
        /// </summary>
        void Initialize()
        {
            _tfsm = new Tfsm(nameof(GameSequence)).AddTo(this);
            AddState();
            SetupAction();
            SetupChangeState();
        }

        void AddState()
        {
            _tfsm.AddState(GameEnum.Start, _startState);
            _tfsm.AddState(GameEnum.Gaming, _gamingState);
            _tfsm.AddState(GameEnum.Restart, _restartState);
            _tfsm.AddState(GameEnum.GameOver, _gameOverState);
            _tfsm.AddState(GameEnum.Result, _resultState);
        }

        void SetupAction()
        {
        }

        //遷移先を設定する
        void SetupChangeState()
        {
            ((Sequence<object, object>)_startState.Sequence).Finaly.AsObservable
                .Subscribe(_ => _tfsm.ChangeState(GameEnum.Gaming, null, o => o)).AddTo(this);

            ((Sequence<object, object>)_gamingState.Sequence).Complete.AsObservable.Subscribe(_ => { _tfsm.ChangeState(GameEnum.Result, null, o => o); }).AddTo(this);

            ((Sequence<object, object>)_gameOverState.Sequence).Finaly.AsObservable.Subscribe(_ => { }).AddTo(this);
            ((Sequence<object, object>)_restartState.Sequence).Finaly.AsObservable.Subscribe(_ => { }).AddTo(this);
            ((Sequence<object, object>)_resultState.Sequence).Finaly.AsObservable.Subscribe(_ => { }).AddTo(this);
        }

        /// <summary>
        /// Targets GameOver from whatever the current state is. The identity lambda passes the
        /// value through unchanged.
        /// </summary>
        public void GameOver()
        {
            _tfsm.ChangeState(GameEnum.GameOver, null, o => o);
        }

        /// <summary>
        /// Called by RestartBehaviour when a restart event arrives.
        /// </summary>
        public void Restart()
        {
            _tfsm.ChangeState(GameEnum.Restart, null, o => o);
        }

        /// <summary>
        /// Initialize runs before the navigation subscription, so all states are registered by the
        /// time the first Navigated signal asks for Start.
        /// </summary>
        void Awake()
        {
            var sceneFlow = this.GetManager<SceneFlow>();
            Initialize();
            sceneFlow.NavigationService.Navigated.AsObservable
                .Subscribe(state =>
                {
                    // True only when the destination scene's path is in the stage list. For
                    // example, navigating to a menu scene gives false.
                    var shouldChangeState = SceneInfo.StageNames.Contains(state.AfterScene);

                    // The machine moves only after a stage navigation; any other locks it.
                    _tfsm.CanChangeState = shouldChangeState;

                    // Every navigation asks for Start; only a stage navigation enters it.
                    _tfsm.ChangeState(GameEnum.Start, null, o => o);
            }).AddTo(this);
        }
    }
}
