// Stand-in for Unity's PlayerPrefs: values kept in memory and written as JSON to
// <Application.persistentDataPath>/PlayerPrefs.json on Save() and at process exit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine;

public static class PlayerPrefs
{
    private sealed class PrefsFile
    {
        public Dictionary<string, int> ints { get; set; }
        public Dictionary<string, float> floats { get; set; }
        public Dictionary<string, string> strings { get; set; }
    }

    private static readonly object s_lock = new object();
    private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions
    {
        WriteIndented = true,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
    };
    private static Dictionary<string, object> s_values;
    private static bool s_dirty;

    private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

    public static void SetInt(string key, int value) { Set(key, value); }
    public static void SetFloat(string key, float value) { Set(key, value); }
    public static void SetString(string key, string value) { Set(key, value ?? ""); }
    public static int GetInt(string key) => GetInt(key, 0);
    public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
    public static float GetFloat(string key) => GetFloat(key, 0f);
    public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
    public static string GetString(string key) => GetString(key, "");
    public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

    public static bool HasKey(string key)
    {
        lock (s_lock)
        {
            return Values.ContainsKey(key);
        }
    }

    public static void DeleteKey(string key)
    {
        lock (s_lock)
        {
            s_dirty |= Values.Remove(key);
        }
    }

    public static void DeleteAll()
    {
        lock (s_lock)
        {
            Values.Clear();
            s_dirty = true;
        }
    }

    public static void Save()
    {
        lock (s_lock)
        {
            PrefsFile file = new PrefsFile
            {
                ints = new Dictionary<string, int>(),
                floats = new Dictionary<string, float>(),
                strings = new Dictionary<string, string>()
            };
            foreach (KeyValuePair<string, object> pair in Values)
            {
                if (pair.Value is int)
                {
                    file.ints[pair.Key] = (int)pair.Value;
                }
                else if (pair.Value is float)
                {
                    file.floats[pair.Key] = (float)pair.Value;
                }
                else
                {
                    file.strings[pair.Key] = (string)pair.Value;
                }
            }
            // Unity keeps prefs in a platform store (the registry on Windows, a plist on macOS);
            // this stub rewrites one JSON file whole.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file, s_json));
            s_dirty = false;
        }
    }

    private static void Set(string key, object value)
    {
        lock (s_lock)
        {
            Values[key] = value;
            s_dirty = true;
        }
    }

    private static T Get<T>(string key, T defaultValue)
    {
        lock (s_lock)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }
    }

    // Loaded on first use; from then on unsaved changes are also written at process exit.
    private static Dictionary<string, object> Values
    {
        get
        {
            if (s_values != null)
            {
                return s_values;
            }
            s_values = new Dictionary<string, object>();
            string path = FilePath;
            if (File.Exists(path))
            {
                try
                {
                    PrefsFile file = JsonSerializer.Deserialize<PrefsFile>(File.ReadAllText(path), s_json);
                    Merge(file.ints);
                    Merge(file.floats);
                    Merge(file.strings);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
                }
            }
            AppDomain.CurrentDomain.ProcessExit += delegate
            {
                lock (s_lock)
                {
                    if (s_dirty)
                    {
                        Save();
                    }
                }
            };
            return s_values;
        }
    }

    private static void Merge<T>(Dictionary<string, T> values)
    {
        if (values == null)
        {
            return;
        }
        foreach (KeyValuePair<string, T> pair in values)
        {
            s_values[pair.Key] = pair.Value;
        }
    }
}
