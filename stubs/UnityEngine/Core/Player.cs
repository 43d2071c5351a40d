// Stand-in-only frame loop (plain C#): the host and the tests call Player.Step to play Unity's part.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        // Raised each frame after Update and coroutines, before LateUpdate (tweens advance on it).
        internal static event Action AfterUpdate;

        internal static bool s_inFrame;
        internal static bool s_endOfFrame;
        static bool s_initialized;
        static readonly List<Object> s_destroyQueue = new List<Object>();

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Frame();
        }

        static void Frame()
        {
            if (!s_initialized)
            {
                s_initialized = true;
                RunInitializers();
            }
            Time.Advance();
            s_inFrame = true;
            s_endOfFrame = false;
            try
            {
                SceneManagement.SceneManager.LoadPending();
                RunStarts();
                // Only Update and LateUpdate are sent each frame; FixedUpdate and the other
                // per-frame messages Unity sends are never called here.
                Run("Update");
                Scheduler.RunFrame();
                if (AfterUpdate != null)
                    AfterUpdate();
                Run("LateUpdate");
                s_endOfFrame = true;
                Scheduler.RunEndOfFrame();
            }
            finally
            {
                s_inFrame = false;
            }
            ProcessDestroyQueue();
            Input.EndFrame();
        }

        // [RuntimeInitializeOnLoadMethod] static methods of the loaded assemblies.
        static void RunInitializers()
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                string n = asm.GetName().Name;
                if (n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n == "mscorlib" || n == "netstandard")
                    continue;
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in types)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // The attribute's load type is never read: every such method runs once, at
                        // the first Step, before any scene load or Start, whereas Unity runs each
                        // at the point of startup its load type names.
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0)
                            m.Invoke(null, null);
                    }
                }
            }
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.s_sceneObjects.ToArray())
            {
                if (!go.IsLive)
                    continue;
                foreach (Component c in go._components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb._awoken && mb.enabled)
                        list.Add(mb);
                }
            }
            return list;
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in LiveBehaviours())
                {
                    if (mb._started || mb._destroyed || !mb.enabled || !mb.gameObject.IsLive)
                        continue;
                    mb._started = true;
                    any = true;
                    Lifecycle.Send(mb, "Start");
                }
            }
        }

        static void Run(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb._started && !mb._destroyed && mb.enabled && mb.gameObject.IsLive && Lifecycle.Find(mb.GetType(), message) != null)
                    Lifecycle.Send(mb, message);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            s_destroyQueue.Add(obj);
        }

        static void ProcessDestroyQueue()
        {
            Object[] due = s_destroyQueue.ToArray();
            s_destroyQueue.Clear();
            foreach (Object obj in due)
                DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.IsLive)
                    Lifecycle.Activation(go, false);
                SendDestroy(go);
                Transform p = go.transform._parent;
                if (p != null)
                    Object.RemoveRef(p._children, go.transform);
                go.transform._parent = null;
                return;
            }
            Component c = obj as Component;
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (c != null)
            {
                if (c is Behaviour)
                    Lifecycle.EnabledChanged((Behaviour)c, false);
                if (c is MonoBehaviour)
                    Scheduler.StopAll((MonoBehaviour)c);
                if (c._awoken)
                    Lifecycle.Send(c, "OnDestroy");
                Object.RemoveRef(c._gameObject._components, c);
            }
            obj._destroyed = true;
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c._awoken && !c._destroyed)
                    Lifecycle.Send(c, "OnDestroy");
            }
            foreach (Transform child in go.transform._children.ToArray())
                SendDestroy(child._gameObject);
            foreach (Component c in go._components)
            {
                if (c is MonoBehaviour)
                    Scheduler.StopAll((MonoBehaviour)c);
                c._destroyed = true;
            }
            go._destroyed = true;
            Object.RemoveRef(GameObject.s_sceneObjects, go);
        }

        // Stand-in-only, for tests: destroys every scene object without messages and clears the engine's state.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_sceneObjects.ToArray())
            {
                foreach (Component c in go._components)
                    c._destroyed = true;
                go._destroyed = true;
            }
            GameObject.s_sceneObjects.Clear();
            s_destroyQueue.Clear();
            Scheduler.Clear();
            Time.Reset();
            Input.Reset();
            Screen.SetSize(1280, 720);
            SceneManagement.SceneManager.Reset();
        }
    }
}
