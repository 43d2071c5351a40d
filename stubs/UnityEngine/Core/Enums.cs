// Stand-in for small UnityEngine enums (plain C#).
using System;

namespace UnityEngine
{
    public enum Space
    {
        Self
    }

    [Flags]
    public enum HideFlags
    {
        DontSave = 52
    }
}
