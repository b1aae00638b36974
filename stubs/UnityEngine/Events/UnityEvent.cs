// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with run-time
// listeners, and persistent ones (a target object and a method name, as the editor wires them),
// which Instantiate copies and points into the copy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> m_listeners = new List<Delegate>();
        [SerializeField] List<PersistentCall> m_persistentCalls = new List<PersistentCall>();

        [Serializable]
        class PersistentCall
        {
            [SerializeField] public Object m_target;
            [SerializeField] public string m_method;
            [SerializeField] public Object m_argument;
        }

        /// <summary>
        /// What the editor wires: the named method of target, called with the given object, else
        /// with the event's arguments or none.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, Object argument = null)
        {
            // Unity's UnityEvent has no such public method; in the editor, persistent calls are
            // added through UnityEventTools.
            m_persistentCalls.Add(new PersistentCall { m_target = target, m_method = methodName, m_argument = argument });
        }

        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_persistentCalls.ToArray()) {
                if (call.m_target == null) continue;
                object[] values = call.m_argument != null ? new object[] { call.m_argument } : args;
                // In this stub, First throws when no method fits the name and argument count;
                // Unity skips a persistent call whose method it cannot resolve.
                MethodInfo method = call.m_target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .First(m => m.Name == call.m_method && (m.GetParameters().Length == 0 || m.GetParameters().Length == values.Length));
                method.Invoke(call.m_target, method.GetParameters().Length == 0 ? null : values);
            }
        }

        protected void Add(Delegate d) { if (m_listeners == null) m_listeners = new List<Delegate>(); m_listeners.Add(d); }
        protected void Remove(Delegate d) { if (m_listeners != null) m_listeners.Remove(d); }
        public void RemoveAllListeners() { if (m_listeners != null) m_listeners.Clear(); }
        public int GetListenerCount() { return m_listeners == null ? 0 : m_listeners.Count; }
        protected Delegate[] Snapshot() { return m_listeners == null ? new Delegate[0] : m_listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction a in Snapshot()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (UnityAction<T0, T1> a in Snapshot()) a(arg0, arg1); }
    }
}
