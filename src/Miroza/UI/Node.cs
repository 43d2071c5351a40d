using UnityEngine;

namespace Miroza.UI
{
    /// <summary>
    /// A part of a page: initialised once when added, then opened (shown) and closed (hidden or
    /// destroyed).
    /// </summary>
    public class Node : MonoBehaviour
    {
        public Page ParentPage { get; internal set; }

        public Canvas RootCanvas
        {
            get { return ParentPage.RootCanvas; }
        }

        /// <summary>
        /// Adds the node to parent and opens it, now or, with delayOpen, one frame later.
        /// </summary>
        public static T AddAndOpen<T>(Page parent, bool delayOpen, params object[] args) where T : Node
        {
            T node = parent.AddNode<T>(delayOpen, args);
            if (!delayOpen)
            {
                node.Open();
            }
            return node;
        }

        public virtual void Init(params object[] args)
        {
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        public virtual void Close(bool destroy = false)
        {
            if (destroy)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void Refresh()
        {
        }
    }
}
