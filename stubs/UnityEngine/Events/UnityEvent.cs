// Stand-in for UnityEngine.Events' UnityEvent and UnityEvent<T0>: runtime listeners only (no
// persistent, inspector-set calls). Invoke runs the listeners present when it starts, in the order
// they were added.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    [System.Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are kept outside the event's fields, so that a copy made by Instantiate
        // has none, as in Unity.
        private static readonly ConditionalWeakTable<UnityEventBase, List<System.Delegate>> s_listeners = new ConditionalWeakTable<UnityEventBase, List<System.Delegate>>();

        private List<System.Delegate> Listeners
        {
            get { return s_listeners.GetOrCreateValue(this); }
        }

        protected void Add(System.Delegate call)
        {
            Listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        protected System.Delegate[] Calls()
        {
            return Listeners.ToArray();
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void Invoke()
        {
            foreach (System.Delegate call in Calls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (System.Delegate call in Calls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
