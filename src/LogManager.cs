using UnityEngine;

/// <summary>
/// The project's log, written to the engine's.
/// </summary>
public static class LogManager
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }
}
