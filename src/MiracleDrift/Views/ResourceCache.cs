/*
 * Load builds a key from the type's full name and the path. It looks that key up in the global
 * cache and then in the scene cache, and only on a miss calls Resources.Load, storing the result
 * under the requested scope; Clear empties one scope.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.torvinex.logger;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps what Resources.Load has loaded, by path and type, so each asset loads once.
/// What is loaded for the scene only is let go when the scene changes.
/// </summary>
public static class ResourceCache
{
    public enum Scope
    {
        Global,
        Scene
    }

    private static readonly Dictionary<Scope, Dictionary<string, Object>> cache = new Dictionary<Scope, Dictionary<string, Object>>
    {
        { Scope.Global, new Dictionary<string, Object>() },
        { Scope.Scene, new Dictionary<string, Object>() }
    };

    public static T Load<T>(string path, Scope scope = Scope.Global) where T : Object
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        // Because the type is part of the key, a Sprite and a Texture2D at the same path are
        // cached separately.
        string key = typeof(T).FullName + ":" + path;
        Object cached;
        // A hit in either scope is returned as it is, so a Scene entry requested with Global scope
        // stays in the Scene cache.
        if (cache[Scope.Global].TryGetValue(key, out cached) || cache[Scope.Scene].TryGetValue(key, out cached))
        {
            return (T)cached;
        }

        T loaded = Resources.Load<T>(path);
        // Misses are not cached, so a missing path is loaded and warned about again on each call.
        if (loaded == null)
        {
            Logger.WarnCh("resources", "Resource not found:", path, typeof(T).Name);
            return null;
        }

        cache[scope][key] = loaded;
        return loaded;
    }

    public static void LoadSpriteIntoImage(string path, Image image, Scope scope = Scope.Global)
    {
        if (image != null)
        {
            // When the sprite is not found, the image's sprite is set to null.
            image.sprite = Load<Sprite>(path, scope);
        }
    }

    public static void Clear(Scope scope)
    {
        cache[scope].Clear();
    }
}
