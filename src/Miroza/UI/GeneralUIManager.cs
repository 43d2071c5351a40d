using UnityEngine;
using UnityEngine.UI;

namespace Miroza.UI
{
    /// <summary>
    /// The framework's own canvas for what stays over every page (prompts), made on first use and
    /// kept across scene loads. Touch is turned off and on through its raycaster.
    /// </summary>
    public static class GeneralUIManager
    {
        private static Canvas _canvas;

        public static Canvas GetCanvas()
        {
            if (_canvas == null)
            {
                GameObject go = new GameObject("GeneralUI");
                _canvas = go.AddComponent<Canvas>();
                go.AddComponent<GraphicRaycaster>();
                Object.DontDestroyOnLoad(go);
            }
            return _canvas;
        }

        public static void DisableTouch()
        {
            GetCanvas().GetComponent<GraphicRaycaster>().enabled = false;
        }

        public static void EnableTouch()
        {
            GetCanvas().GetComponent<GraphicRaycaster>().enabled = true;
        }
    }
}
