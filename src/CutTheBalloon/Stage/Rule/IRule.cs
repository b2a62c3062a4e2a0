using System;
using UniRx;

namespace CutTheBalloon.Stage.Rule
{
    /// <summary>
    /// A stage's clear rule: RuleSet hands its clear event to the Gaming state.
    /// </summary>
    public interface IRule
    {
        /// <summary>Whether this rule goes before the stage's other rules.</summary>
        bool Prioritize { get; }

        /// <summary>Completes when the stage is cleared.</summary>
        IObservable<Unit> ClearEvent { get; }
    }
}
