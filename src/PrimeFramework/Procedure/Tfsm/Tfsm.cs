using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace PrimeFramework.Procedure.Tfsm
{
    /// <summary>
    /// A state of a <see cref="Tfsm"/>: its sequence runs when it is entered; entering an end
    /// state locks the machine.
    /// </summary>
    public class State
    {
        public State(bool isEnd)
        {
            IsEnd = isEnd;
        }

        public bool IsEnd { get; }

        public ISequence Sequence { get; } = new Sequence<object, object>();
    }

    /// <summary>
    /// A state machine: ChangeState cancels the current state's run and runs the new state's.
    /// It does nothing while CanChangeState is false, which it starts as and which entering an
    /// end state sets.
    /// </summary>
    public class Tfsm : IDisposable
    {
        private readonly string _name;
        private readonly Dictionary<object, State> _states = new Dictionary<object, State>();
        private readonly SerialDisposable _run = new SerialDisposable();

        public Tfsm(string name)
        {
            _name = name;
        }

        public bool CanChangeState { get; set; }

        public Tfsm AddState(object key, State state)
        {
            _states.Add(key, state);
            return this;
        }

        public void ChangeState(object key, object argument, Func<object, object> selector)
        {
            if (!CanChangeState || _run.IsDisposed) return;
            var state = _states[key];
            if (state.IsEnd) CanChangeState = false;
            Debug.Log($"[{_name}] {key}");
            var run = new SingleAssignmentDisposable();
            // Cancelling the current run raises its Finaly, whose receivers may change state again.
            _run.Disposable = run;
            if (run.IsDisposed) return;
            run.Disposable = state.Sequence.RunAsObservable(argument, selector)
                .Subscribe(_ => { }, error => Debug.LogException(error));
        }

        public void Dispose() => _run.Dispose();
    }
}
