/*
 * Each test resets shared engine state, starts the program (optionally from a named entry scene),
 * runs ten frames and checks it lands on the select-scene page; the first also presses StartGame
 * and expects the Module scene.
 */
using Miroza.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit runs tests in one collection one after another, so these never share the global engine
/// state at once.
/// </summary>
[Collection("Engine")]
public class StartTests
{
    [Fact]
    public void StartOpensSelectScenePageAndStartGameLoadsModule()
    {
        Engine.Reset();
        Program.Start();
        Program.Frames(10);

        Assert.Equal("SelectScene", SceneManager.GetActiveScene().name);
        StartSceneNode node = Object.FindObjectOfType<StartSceneNode>();
        Assert.NotNull(node);
        // A child must be active exactly when it carries a RawImage.
        foreach (Transform child in node.transform)
            Assert.Equal(child.GetComponent<RawImage>() != null, child.gameObject.activeSelf);

        Program.FindButton("StartGame").onClick.Invoke();
        Program.Frames(10);
        Assert.Equal("Module", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AssetBundleDownloadStartGoesOnToSelectScenePage()
    {
        Engine.Reset();
        Program.Start("AssetBundleDownload");
        Program.Frames(10);

        Assert.Equal("SelectScene", SceneManager.GetActiveScene().name);
        Assert.Equal("SelectScenePage", PageManager.Instance.CurrentPage.name);
        Assert.NotNull(Program.FindButton("StartGame"));
    }
}
