using UnityEngine;

/// <summary>
/// Debug switches, read from the settings asset Settings/DebugConfigController.
/// </summary>
public class DebugConfigController : ScriptableObject
{
    private static DebugConfigController _instance;

    public static DebugConfigController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<DebugConfigController>("Settings/DebugConfigController");
            }
            return _instance;
        }
    }

    /// <summary>
    /// Turns on the debug tools; off in the shipped settings.
    /// </summary>
    public bool _Debug;
}
