// Stand-in for Unity's Application and NetworkReachability: level loading goes through Engine
// (a level not in Engine.Levels logs an error and nothing loads); web player values come from Engine;
// persistentDataPath comes from UNITY_PERSISTENT_DATA_PATH (default <current directory>/savedata).
using System;
using System.IO;

namespace UnityEngine;

public enum NetworkReachability
{
    NotReachable,
    ReachableViaCarrierDataNetwork,
    ReachableViaLocalAreaNetwork
}

public static class Application
{
    public static void LoadLevel(string name)
    {
        if (Engine.Levels != null && !Engine.Levels.Contains(name))
        {
            Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return;
        }
        Engine.RequestLevel(name);
    }

    public static string loadedLevelName => Engine.s_levelName;
    public static int loadedLevel => Engine.s_levelIndex;

    public static string persistentDataPath
    {
        get
        {
            string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Directory.GetCurrentDirectory(), "savedata");
            }
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static NetworkReachability internetReachability => Engine.Reachability;
    public static bool isWebPlayer => Engine.IsWebPlayer;
    public static string absoluteURL => Engine.AbsoluteURL;
    public static string srcValue => Engine.SrcValue;
}
