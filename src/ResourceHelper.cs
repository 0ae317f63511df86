using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads assets from Resources by path and keeps each loaded asset in a cache until ClearCache.
/// </summary>
public static class ResourceHelper
{
    static Dictionary<string, Object> cache = new Dictionary<string, Object>();

    /// <summary>
    /// The asset of type T at path, or null when there is none (a miss is not cached).
    /// </summary>
    public static T LoadResource<T>(string path) where T : Object
    {
        string key = typeof(T).Name + ":" + path;

        Object asset;
        // A cached asset destroyed since then compares equal to null and is loaded again.
        if (cache.TryGetValue(key, out asset) && asset != null)
        {
            return asset as T;
        }

        T loaded = Resources.Load<T>(path);
        if (loaded != null)
        {
            cache[key] = loaded;
        }
        return loaded;
    }

    /// <summary>
    /// The text of the TextAsset at path, or null when there is none.
    /// </summary>
    public static string LoadAssetText(string path)
    {
        TextAsset asset = LoadResource<TextAsset>(path);
        return asset != null ? asset.text : null;
    }

    public static GameObject LoadAssetPrefab(string path)
    {
        return LoadResource<GameObject>(path);
    }

    public static Texture2D LoadAssetTexture(string path)
    {
        return LoadResource<Texture2D>(path);
    }

    public static void ClearCache()
    {
        cache.Clear();
    }
}
