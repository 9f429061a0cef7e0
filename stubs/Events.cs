// Stand-in for the Unity engine: UnityEvent and UnityAction (plain).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Kept in a field so that Instantiate gives the clone its own list with the same listeners.
        private List<Delegate> m_Listeners = new List<Delegate>();

        internal void AddCall(Delegate call)
        {
            if (call != null)
            {
                m_Listeners.Add(call);
            }
        }

        // A snapshot: listeners added while the event runs take effect next time.
        internal Delegate[] Calls()
        {
            return m_Listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        internal void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
