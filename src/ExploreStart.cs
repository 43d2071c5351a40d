/*
 * When the scene starts, plays the track looked up by the "Explore" key and opens ExplorePage.
 * TestFunction, run from the component's context menu, changes a build count and refreshes the
 * prop operate buttons.
 */
using Miroza.UI;
using UnityEngine;

public class ExploreStart : MonoBehaviour
{

    // Use this for initialization
    private void Start()
    {
        AudioManager.Instance.PlayMusic(AudioConfig.Instance.GetIdByKey("Explore"));
        PageManager.Instance.OpenPage("ExplorePage");
    }

    [ContextMenu("TestFunction")]
    public void TestFunction()
    {
        ExploreDataBase.Instance.ChangeBuildCount(1, 2);
        PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>().RefreshGearPropOperateBtn();
    }
}
