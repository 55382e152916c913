// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and persistent (inspector) calls,
// which are serialized as target and method name, so that Instantiate points a clone's calls at the clone's own components.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Unity's persistent calls also store a listener mode and a fixed argument; this one keeps
        /// only a target and a method name, so it is always invoked with the event's own arguments.
        /// </summary>
        [Serializable] class PersistentCall { [SerializeField] internal Object m_Target; [SerializeField] internal string m_MethodName; }

        [NonSerialized] List<Delegate> calls;
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        protected void Add(Delegate d) { if (d != null) (calls ??= new List<Delegate>()).Add(d); }
        protected void Remove(Delegate d) { int i = calls?.FindIndex(c => c.Equals(d)) ?? -1; if (i >= 0) calls.RemoveAt(i); }
        internal void AddPersistent(Delegate d) => m_PersistentCalls.Add(new PersistentCall { m_Target = (Object)d.Target, m_MethodName = d.Method.Name });
        protected Delegate[] Calls(Type type)
        {
            var list = new List<Delegate>();
            foreach (var p in m_PersistentCalls) if (p.m_Target) list.Add(Delegate.CreateDelegate(type, p.m_Target, p.m_MethodName));
            if (calls != null) list.AddRange(calls);
            return list.ToArray();
        }
        public void RemoveAllListeners() => calls?.Clear();
        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction c in Calls(typeof(UnityAction))) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls(typeof(UnityAction<T0>))) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> c in Calls(typeof(UnityAction<T0, T1>))) c(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> c in Calls(typeof(UnityAction<T0, T1, T2>))) c(arg0, arg1, arg2); }
    }
}

namespace UnityEditor.Events
{
    // The editor's way to add an inspector call from code (the scene builder wires prefabs with it).
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call) => unityEvent.AddPersistent(call);
    }
}
