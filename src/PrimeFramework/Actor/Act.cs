using System.Collections.Generic;
using PrimeFramework.DI;
using UnityEngine;

namespace PrimeFramework.Actor
{
    /// <summary>
    /// Keeps the actors in play (enabled), in the order they entered.
    /// </summary>
    public class Act : BaseManager
    {
        private readonly List<ActorBase> _actors = new List<ActorBase>();

        public IReadOnlyList<ActorBase> Actors => _actors;

        internal void Enter(ActorBase actor)
        {
            if (!_actors.Contains(actor)) _actors.Add(actor);
        }

        internal void Leave(ActorBase actor) => _actors.Remove(actor);
    }

    /// <summary>
    /// A character of the stage; it is one of <see cref="Act.Actors"/> while enabled.
    /// </summary>
    public class ActorBase : MonoBehaviour
    {
        private Act _act;

        protected virtual void OnEnable()
        {
            _act = this.GetManager<Act>();
            _act.Enter(this);
        }

        protected virtual void OnDisable()
        {
            // The manager may already be gone when everything is torn down.
            if (_act != null) _act.Leave(this);
        }
    }
}
