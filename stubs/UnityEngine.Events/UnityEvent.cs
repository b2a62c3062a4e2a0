// Stand-in for UnityEngine.Events (engine not present): UnityEvent / UnityAction with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listener list shared by the UnityEvent forms; Invoke calls a snapshot in order.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _listeners;
        private List<Delegate> Listeners => _listeners ??= new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) Listeners.Add(d); }
        /// <summary>
        /// Removes only the last registration of the delegate, whereas Unity's RemoveListener
        /// removes every registration that matches it.
        /// </summary>
        protected void Remove(Delegate d) { var i = Listeners.LastIndexOf(d); if (i >= 0) Listeners.RemoveAt(i); }
        protected Delegate[] Snapshot() => Listeners.ToArray();
        public void RemoveAllListeners() => Listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }
}
