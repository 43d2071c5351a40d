using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads assets from Resources. A cached load keeps the asset by path, so a path that is loaded
/// again and again is read once; callers that keep the asset themselves pass false.
/// </summary>
public static class ResourceLoadUtils
{
    private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

    public static T Load<T>(string path, bool cache = true) where T : Object
    {
        Object asset;
        if (cache && _cache.TryGetValue(path, out asset) && asset is T)
        {
            return (T)asset;
        }
        T loaded = Resources.Load<T>(path);
        if (cache)
        {
            _cache[path] = loaded;
        }
        return loaded;
    }
}
