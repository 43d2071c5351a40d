using UnityEngine;
using Miroza.UI;

/// <summary>
/// Fetches the game's asset bundles before the game starts. This build loads everything from
/// Resources and has no bundles to fetch, so on opening it goes straight on to the select scene,
/// as StartScene does.
/// </summary>
public class AssetBundleDownloadNode : Node
{
    public override void Open()
    {
        base.Open();
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("SelectScene", "SelectScenePage");
    }
}
