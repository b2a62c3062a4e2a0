// Stand-in for UnityEngine's Animator (engine not present): records parameters, triggers and played states.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>No state machine runs; the host reads Triggers, LastTrigger, CurrentState and the parameters.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        [NonSerialized] private List<string> _triggers;
        [NonSerialized] private Dictionary<string, object> _params;

        /// <summary>Host-side: every SetTrigger name in order.</summary>
        public List<string> Triggers => _triggers ??= new List<string>();
        /// <summary>Host-side: the last trigger set and not reset since.</summary>
        public string LastTrigger { get; private set; }
        /// <summary>Host-side: the state last named by Play.</summary>
        public string CurrentState { get; private set; }
        private Dictionary<string, object> Params => _params ??= new Dictionary<string, object>();

        public void SetTrigger(string name) { Triggers.Add(name); LastTrigger = name; }
        public void ResetTrigger(string name) { if (LastTrigger == name) LastTrigger = null; }
        public void SetBool(string name, bool value) => Params[name] = value;
        public void SetInteger(string name, int value) => Params[name] = value;
        public void SetFloat(string name, float value) => Params[name] = value;
        public bool GetBool(string name) => Params.TryGetValue(name, out var v) && (bool)v;
        public int GetInteger(string name) => Params.TryGetValue(name, out var v) ? (int)v : 0;
        public float GetFloat(string name) => Params.TryGetValue(name, out var v) ? (float)v : 0f;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => CurrentState = stateName;
    }
}
