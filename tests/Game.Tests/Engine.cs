using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a fresh engine and its own save folder.
/// </summary>
public static class Engine
{
    public static void Reset()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId);
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Player.Reset();
        PlayerPrefs.DeleteAll();
        Miroza.SaveData.SaveDataUtils.ClearAll();
    }

    /// <summary>
    /// Runs frames until the server's answer has done what is awaited (it comes on the frame after a request).
    /// </summary>
    public static void Until(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
            Program.Frames(1);
        Assert.True(done());
    }
}
