/*
 * On start, sets the account on AnalysisManager, then loads SelectScene asynchronously and opens
 * SelectScenePage.
 */
using UnityEngine;
public class StartScene : MonoBehaviour
{
    void Start()
    {
        AnalysisManager.Instance.SetAccount();
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("SelectScene", "SelectScenePage");
    }
}
