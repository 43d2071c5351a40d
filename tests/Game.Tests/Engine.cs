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
}
