// Stand-in for Unity's Application and NetworkReachability: level loading goes through Engine;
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
    public static bool isWebPlayer => false;
    public static string absoluteURL => "";
    public static string srcValue => "";
}
