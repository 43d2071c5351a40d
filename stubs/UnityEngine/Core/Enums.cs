// Stand-in for small UnityEngine enums (plain C#).
using System;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        DontSave = 52
    }
}
