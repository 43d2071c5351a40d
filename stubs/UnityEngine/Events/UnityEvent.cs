// Stand-in for UnityEngine.Events' UnityEvent and UnityEvent<T0>: runtime listeners, and for UnityEvent the
// persistent (inspector-set) calls that a prefab file gives as {"calls":[{"target":PATH,"method":NAME}]}: a
// public method taking no argument of a component on the object at PATH. Invoke runs the persistent calls,
// then the listeners present when it starts, in the order they were added.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    [System.Serializable]
    public abstract class UnityEventBase
    {
        [System.Serializable]
        private class PersistentCall
        {
            public GameObject target;
            public string method;
        }

        // Serialized, so that a copy made by Instantiate calls the copied targets.
        [SerializeField]
        private List<PersistentCall> calls = new List<PersistentCall>();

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

        protected void InvokePersistent()
        {
            foreach (PersistentCall call in calls)
            {
                foreach (Component c in call.target.GetComponents<Component>())
                {
                    UnityAction action = (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), c, call.method, false, false);
                    if (action != null)
                    {
                        action();
                        break;
                    }
                }
            }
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
            InvokePersistent();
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
