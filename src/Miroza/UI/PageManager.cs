using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Miroza.UI
{
    /// <summary>
    /// Opens one page at a time from the prefab UI/Pages/&lt;Name&gt; under its own canvas, which
    /// outlives scene loads. Opening a page closes the current one; when asked, the closed page and
    /// its scene are remembered for OpenLastPage.
    /// </summary>
    public class PageManager : MonoBehaviour
    {
        private static PageManager _instance;
        private Page _currentPage;
        private string _currentPageName;
        private string _currentSceneName;
        private string _lastPageName;
        private string _lastSceneName;
        private bool _sceneLoaded;

        /// <summary>
        /// Made on first use: a canvas with a 1280 x 720 reference resolution and a raycaster.
        /// </summary>
        public static PageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("PageManager");
                    go.AddComponent<Canvas>();
                    go.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1280, 720);
                    go.AddComponent<GraphicRaycaster>();
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<PageManager>();
                    SceneManager.sceneLoaded += (scene, mode) => _instance._sceneLoaded = true;
                }
                return _instance;
            }
        }

        public Page CurrentPage
        {
            get { return _currentPage; }
        }

        /// <summary>
        /// A missing page is logged and the current page stays open. The page that is open already and
        /// was opened since the last scene load stays as it is: a scene's own start asks for it again.
        /// </summary>
        public void OpenPage(string name, bool recordLast = false)
        {
            if (name == _currentPageName && !_sceneLoaded)
            {
                return;
            }
            GameObject prefab = ResourceLoadUtils.Load<GameObject>("UI/Pages/" + name);
            if (prefab == null || prefab.GetComponent<Page>() == null)
            {
                Debug.LogError("Page " + name + " is missing: UI/Pages/" + name + " holds no Page");
                return;
            }
            GameObject go = Instantiate(prefab);
            go.name = name;
            ShowPage(go.GetComponent<Page>(), name, recordLast);
        }

        public void OpenPage<T>(bool recordLast = false) where T : Page
        {
            OpenPage(typeof(T).Name, recordLast);
        }

        /// <summary>
        /// Opens a blank page that holds only the given nodes.
        /// </summary>
        public void OpenPageWithNodes(Type[] nodeTypes)
        {
            Page page = new GameObject("Page").AddComponent<Page>();
            ShowPage(page, null, false);
            foreach (Type type in nodeTypes)
            {
                page.AddNode(type, true, new object[0]);
            }
        }

        /// <summary>
        /// Reopens the remembered page, loading its scene first when that is not the active one.
        /// </summary>
        public void OpenLastPage()
        {
            string pageName = _lastPageName;
            string sceneName = _lastSceneName;
            _lastPageName = null;
            _lastSceneName = null;
            if (pageName == null)
            {
                Debug.LogError("No last page to open");
            }
            else if (sceneName == SceneManager.GetActiveScene().name)
            {
                OpenPage(pageName);
            }
            else
            {
                LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage(sceneName, pageName, false);
            }
        }

        private void ShowPage(Page page, string name, bool recordLast)
        {
            page.transform.SetParent(transform, false);
            if (_currentPage != null)
            {
                if (recordLast)
                {
                    _lastPageName = _currentPageName;
                    _lastSceneName = _currentSceneName;
                }
                _currentPage.Close();
            }
            _currentPage = page;
            _currentPageName = name;
            _sceneLoaded = false;
            _currentSceneName = SceneManager.GetActiveScene().name;
            page.Open();
        }
    }
}
