using UnityEngine;
using UnityEngine.SceneManagement;
using Miroza.UI;

/// <summary>
/// Loads a scene and, once it is loaded, opens a page in it. Made on first use and kept across
/// scene loads.
/// </summary>
public class LoadSceneManager : MonoBehaviour
{
    private static LoadSceneManager _instance;

    public static LoadSceneManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("LoadSceneManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<LoadSceneManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// With recordLast the page that is open now is remembered for PageManager.OpenLastPage; a
    /// reload or a one-way move passes false.
    /// </summary>
    /// The page opens as soon as the scene has loaded, before the scene's Start, which reads it.
    public void LoadSceneAsyncAndOpenPage(string sceneName, string pageName, bool recordLast = true)
    {
        SceneManager.LoadSceneAsync(sceneName).completed += delegate
        {
            PageManager.Instance.OpenPage(pageName, recordLast);
        };
    }
}
