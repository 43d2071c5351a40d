// Stand-in for UnityEngine.SceneManagement (plain C#): scenes are names; loading one unloads every object
// but the DontDestroyOnLoad ones at the start of the next frame, then raises sceneLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;

        /// <summary>
        /// A handler added after completion is never called here, whereas Unity calls it at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        public bool isDone
        {
            get { return _isDone; }
        }

        internal void Complete()
        {
            _isDone = true;
            if (completed != null)
                completed(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        readonly string _name;

        internal Scene(string name)
        {
            _name = name;
        }

        public string name
        {
            get { return _name; }
        }
    }

    public static class SceneManager
    {
        static Scene s_active = new Scene("");
        static readonly List<KeyValuePair<string, AsyncOperation>> s_pending = new List<KeyValuePair<string, AsyncOperation>>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return s_active;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // Any name is accepted and no objects get loaded, whereas Unity loads the scene's
            // objects and rejects names missing from the build.
            AsyncOperation op = new AsyncOperation();
            s_pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        // At the start of a frame: the asked scenes load, in order.
        internal static void LoadPending()
        {
            while (s_pending.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> item = s_pending[0];
                s_pending.RemoveAt(0);
                foreach (GameObject go in GameObject.s_sceneObjects.ToArray())
                {
                    if (!go._destroyed && go.transform.parent == null && !go._dontDestroyOnLoad)
                        Player.DestroyNow(go);
                }
                s_active = new Scene(item.Key);
                if (sceneLoaded != null)
                    sceneLoaded(s_active, LoadSceneMode.Single);
                item.Value.Complete();
            }
        }

        internal static void Reset()
        {
            s_pending.Clear();
            s_active = new Scene("");
            sceneLoaded = null;
        }
    }
}
