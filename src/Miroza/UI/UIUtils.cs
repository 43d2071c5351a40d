using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Miroza.UI
{
    /// <summary>
    /// Helpers for the children of UI objects.
    /// </summary>
    public static class UIUtils
    {
        /// <summary>
        /// Adds callback to the onClick of the Button named name (a name or a path) anywhere below
        /// parent, inactive objects included.
        /// </summary>
        public static void RegisterButton(string name, UnityAction callback, Transform parent)
        {
            FindBelow(parent, name).GetComponent<Button>().onClick.AddListener(callback);
        }

        public static void SetAllChildrenActive(Transform parent, bool active)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                parent.GetChild(i).gameObject.SetActive(active);
            }
        }

        public static void DestroyChildren(Transform parent)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// The first match of path under parent, then under each child in turn, depth first.
        /// </summary>
        private static Transform FindBelow(Transform parent, string path)
        {
            Transform found = parent.Find(path);
            for (int i = 0; found == null && i < parent.childCount; i++)
            {
                found = FindBelow(parent.GetChild(i), path);
            }
            return found;
        }
    }
}
