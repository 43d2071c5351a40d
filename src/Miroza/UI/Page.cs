using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Miroza.UI
{
    /// <summary>
    /// One screen under the PageManager's canvas, made of nodes: those its prefab holds and those
    /// added from the prefabs UI/Nodes/&lt;TypeName&gt;.
    /// </summary>
    public class Page : MonoBehaviour
    {
        private readonly List<Node> _nodes = new List<Node>();

        public Canvas RootCanvas
        {
            get { return PageManager.Instance.GetComponent<Canvas>(); }
        }

        /// <summary>
        /// Finds and initialises the nodes already inside the page's prefab.
        /// </summary>
        public virtual void Open()
        {
            foreach (Node node in GetComponentsInChildren<Node>(true))
            {
                node.ParentPage = this;
                _nodes.Add(node);
                node.Init();
            }
        }

        /// <summary>
        /// The page goes at once, so that its nodes let go of what they hold before the next page's
        /// nodes take it.
        /// </summary>
        public virtual void Close()
        {
            DestroyImmediate(gameObject);
        }

        /// <summary>
        /// Instantiates the node and initialises it with args. With delayOpen the node opens one frame
        /// later; without it the node is not opened.
        /// </summary>
        public T AddNode<T>(bool delayOpen = false, params object[] args) where T : Node
        {
            return (T)AddNode(typeof(T), delayOpen, args);
        }

        public T GetNode<T>() where T : Node
        {
            return (T)GetNode(typeof(T));
        }

        public Node GetNode(Type type)
        {
            return _nodes.Find(node => node != null && type.IsInstanceOfType(node));
        }

        internal Node AddNode(Type type, bool delayOpen, object[] args)
        {
            GameObject go = Instantiate(ResourceLoadUtils.Load<GameObject>("UI/Nodes/" + type.Name));
            go.name = type.Name;
            go.transform.SetParent(transform, false);
            // Unity sends OnDestroy only to an object that woke: the node wakes now, shown or not, so
            // that one never opened still lets go of what its Init takes when the page goes.
            bool shown = go.activeSelf;
            go.SetActive(true);
            go.SetActive(shown);
            Node node = go.GetComponent<Node>();
            node.ParentPage = this;
            _nodes.Add(node);
            node.Init(args);
            if (delayOpen)
            {
                StartCoroutine(DelayOpen(node));
            }
            return node;
        }

        private IEnumerator DelayOpen(Node node)
        {
            yield return null;
            node.Open();
        }
    }
}
