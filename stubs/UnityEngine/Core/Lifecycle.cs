// Part of the stand-in for UnityEngine (plain C#): runs the Unity messages (Awake, OnEnable, ...) found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        // The message method of that name on the type or a base class below the engine's own, private too.
        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo m;
            if (s_methods.TryGetValue((type, name), out m))
                return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = candidate.GetParameters().Length;
                    if (candidate.Name == name && n <= 1 && !candidate.IsGenericMethodDefinition && (m == null || n == 0))
                        m = candidate;
                }
                if (m != null)
                    break;
            }
            s_methods[(type, name)] = m;
            return m;
        }

        internal static object Call(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null)
                return null;
            object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // Runs a message; an IEnumerator that it returns (IEnumerator Start) runs as a coroutine.
        internal static bool Send(Component c, string name, object arg = null)
        {
            if (Find(c.GetType(), name) == null)
                return false;
            object result = Call(c, name, arg);
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = c as MonoBehaviour;
            // This starts any message that returns an IEnumerator as a coroutine, Awake and
            // OnEnable included, while Unity runs only some messages, such as Start, as
            // coroutines.
            if (routine != null && mb != null)
                mb.StartCoroutine(routine);
            return true;
        }

        // A component added to a live object.
        internal static void Added(Component c)
        {
            Awake(c);
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !c._destroyed && c._gameObject.IsLive)
                EnabledChanged(b, true);
        }

        static void Awake(Component c)
        {
            if (c._awoken)
                return;
            c._awoken = true;
            Send(c, "Awake");
        }

        // The object became active in the hierarchy (Awake, OnEnable) or stopped being so (OnDisable).
        internal static void Activation(GameObject go, bool active)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c._destroyed || (active && !go.IsLive))
                    continue;
                Behaviour b = c as Behaviour;
                if (active)
                {
                    Added(c);
                }
                else
                {
                    if (b != null)
                        EnabledChanged(b, false);
                    if (c is MonoBehaviour)
                        Scheduler.StopAll((MonoBehaviour)c);
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                if (child._gameObject.activeSelf && child._parent == go.transform)
                    Activation(child._gameObject, active);
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (b._onEnabled == enabled)
                return;
            b._onEnabled = enabled;
            Send(b, enabled ? "OnEnable" : "OnDisable");
        }
    }
}
