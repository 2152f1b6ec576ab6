// Stand-in for Unity: UnityEngine.Events (UnityAction delegates, UnityEvent and UnityEvent<T0>): runtime listeners invoked in order.
// Instantiate copies an event without its listeners (the listener list is readonly, so the copy keeps its own empty one), as Unity does.
// Calls set in a view (Unity's persistent calls: a component and a method name) are copied with it and run before the listeners;
// on a UnityEvent<T0> the method gets the event's value if it takes one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.RemoveAll(l => l == call); }
        public void Invoke()
        {
            foreach (var p in persistentCalls.ToArray()) p.Invoke();
            foreach (var l in listeners.ToArray()) l();
        }
        internal void AddPersistentCall(Object target, string method) { persistentCalls.Add(new PersistentCall { target = target, method = method }); }
    }

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string method;
        internal void Invoke()
        {
            target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(target, null);
        }
        // A call of a UnityEvent<T0>: a method taking the event's value (a dynamic call), else one taking nothing.
        internal void Invoke<T0>(T0 arg0)
        {
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            var m = target.GetType().GetMethod(method, flags, null, new[] { typeof(T0) }, null);
            if (m != null) m.Invoke(target, new object[] { arg0 });
            else Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.RemoveAll(l => l == call); }
        public void Invoke(T0 arg0)
        {
            foreach (var p in persistentCalls.ToArray()) p.Invoke(arg0);
            foreach (var l in listeners.ToArray()) l(arg0);
        }
        internal void AddPersistentCall(Object target, string method) { persistentCalls.Add(new PersistentCall { target = target, method = method }); }
    }
}
