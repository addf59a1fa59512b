// Stand-in for Unity's Resources: there are no asset files, so Load returns a blank placeholder
// of the asked type, named after the last path segment (the same object for repeated loads).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public static class Resources
{
    private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

    // Without a type, the placeholder is a (prefab) GameObject.
    public static Object Load(string path)
    {
        return Load(path, typeof(GameObject));
    }

    public static T Load<T>(string path) where T : Object
    {
        return Load(path, typeof(T)) as T;
    }

    public static Object Load(string path, Type systemTypeInstance)
    {
        string key = systemTypeInstance.FullName + ":" + path;
        Object asset;
        if (s_loaded.TryGetValue(key, out asset) && asset)
        {
            return asset;
        }
        asset = CreateBlank(path.Substring(path.LastIndexOf('/') + 1), systemTypeInstance);
        if ((object)asset != null)
        {
            s_loaded[key] = asset;
        }
        return asset;
    }

    public static void UnloadAsset(Object assetToUnload)
    {
        // Any object, including prefab GameObjects and components, is only dropped from the cache
        // and stays usable, and a later Load makes a new object; Unity rejects GameObjects and
        // components here.
        foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_loaded))
        {
            if (ReferenceEquals(pair.Value, assetToUnload))
            {
                s_loaded.Remove(pair.Key);
            }
        }
    }

    internal static void Clear()
    {
        s_loaded.Clear();
    }

    private static Object CreateBlank(string name, Type type)
    {
        if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
        {
            // A prefab: outside the scene, gets no messages; Instantiate gives a scene copy.
            GameObject go = new GameObject(name);
            Engine.MakePrefab(go);
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return type.IsAbstract ? null : go.AddComponent(type);
            }
            return go;
        }
        Object asset;
        if (type == typeof(Texture2D) || type == typeof(Texture))
        {
            asset = new Texture2D(1, 1);
        }
        else if (type == typeof(Sprite))
        {
            asset = Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
        }
        else if (type == typeof(Material))
        {
            asset = new Material(name);
        }
        else if (type == typeof(TextAsset))
        {
            asset = new TextAsset("");
        }
        else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
        {
            asset = (Object)Activator.CreateInstance(type);
        }
        else
        {
            return null;
        }
        asset.name = name;
        return asset;
    }
}
