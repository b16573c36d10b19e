// Stand-in for the Unity engine's UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>Listeners run in the order they were added; one added while the event runs waits for the next time.</summary>
    public abstract class UnityEventBase<TAction>
    {
        protected readonly List<TAction> listeners = new List<TAction>();
        public void AddListener(TAction call) { listeners.Add(call); }
        protected List<TAction> Snapshot() { return new List<TAction>(listeners); }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var l in Snapshot()) l(arg0); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { foreach (var l in Snapshot()) l(arg0, arg1); }
    }
}
