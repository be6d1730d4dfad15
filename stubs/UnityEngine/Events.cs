// Stand-in for the Unity engine's UnityEngine.Events: UnityEvent and UnityAction. The calls a view
// wires (persistent calls, a component and a method name) run first, then the listeners added from
// code in the order they were added; a listener added or removed during Invoke takes effect from the
// next Invoke. As in Unity, Instantiate copies the wired calls but not listeners added from code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    internal class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        public string m_Argument;

        internal object Argument(Type type)
        {
            return m_Argument == null || type == null ? m_Argument : Convert.ChangeType(m_Argument, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> m_calls = new List<Delegate>();   // private: Instantiate leaves it out
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void InvokePersistent(object arg)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (!(call.m_Target is MonoBehaviour target) || target == null) continue;
                System.Reflection.MethodInfo m = call.m_Argument == null ? null : Engine.Method(target.GetType(), call.m_MethodName, 1);
                if (m == null) Engine.Invoke(target, call.m_MethodName, arg);
                else Engine.Invoke(target, call.m_MethodName, call.Argument(m.GetParameters()[0].ParameterType));
            }
        }

        internal void Add(Delegate call) { if (call != null) m_calls.Add(call); }
        internal Delegate[] Calls() { return m_calls.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { InvokePersistent(null); foreach (Delegate d in Calls()) ((UnityAction)d)(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Calls()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
