namespace Miroza.Unity
{
    /// <summary>
    /// Placeholder: ExplorePage and AssetBundleDownload import Miroza.Unity but use nothing from
    /// it, and C# needs a type in a namespace that a using names.
    /// </summary>
    internal static class UnityNamespace
    {
    }
}
