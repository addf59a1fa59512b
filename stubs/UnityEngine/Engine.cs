// Stand-in for Unity's player loop. Engine is the host-only API (the game never calls it): frames,
// level loading, prefabs, input, screen and GUI. It also keeps the scene bookkeeping (objects,
// messages, activation, destruction) used by Object, GameObject and Component.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine;

public static class Engine
{
    // ---- Host API -------------------------------------------------------------------------

    // Builds in code the objects of the named level; called by Application.LoadLevel.
    public static Action<string> LevelLoader { get; set; }

    // The levels in the build; Application.LoadLevel refuses any other name. Null: any name loads.
    public static ICollection<string> Levels { get; set; }

    public static float FrameDeltaTime { get; set; } = 0.02f;
    public static int FrameCount => s_frameCount;

    // When true, an exception thrown by a message is rethrown (after logging) instead of swallowed.
    public static bool ThrowOnException { get; set; }

    public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

    // Application.isWebPlayer, absoluteURL and srcValue.
    public static bool IsWebPlayer { get; set; }
    public static string AbsoluteURL { get; set; } = "";
    public static string SrcValue { get; set; } = "";

    // Texts drawn by GUI.Label / GUI.Button in the last OnGUI pass.
    public static IList<string> GuiLabels => s_guiLabels.AsReadOnly();
    public static IList<string> GuiButtons => s_guiButtons.AsReadOnly();

    // Order: Start for due components; fixed steps (FixedUpdate, then physics); Update; LateUpdate;
    // OnGUI; end-of-frame destroys; a pending level load; then time advances.
    public static void Frame()
    {
        if (s_inFrame)
        {
            throw new InvalidOperationException("Engine.Frame cannot be called from inside a frame.");
        }
        s_inFrame = true;
        try
        {
            RunStarts();
            s_fixedAccumulator += FrameDeltaTime;
            double step = Time.fixedDeltaTime;
            while (step > 0 && s_fixedAccumulator >= step - 1e-7)
            {
                s_fixedAccumulator -= step;
                s_inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics2D.Step((float)step);
                }
                finally
                {
                    s_inFixedStep = false;
                }
            }
            Broadcast("Update");
            Broadcast("LateUpdate");
            s_guiPassLabels = new List<string>();
            s_guiPassButtons = new List<string>();
            try
            {
                Broadcast("OnGUI");
                s_guiLabels = s_guiPassLabels;
                s_guiButtons = s_guiPassButtons;
            }
            finally
            {
                s_guiPassLabels = null;
                s_guiPassButtons = null;
                s_pendingClicks.Clear();
            }
            FlushDestroys();
        }
        finally
        {
            s_inFrame = false;
        }
        RunPendingLevels();
        s_time += FrameDeltaTime;
        s_frameCount++;
        s_previousKeys = new HashSet<KeyCode>(s_keys);
        s_previousTouches = (Vector2[])s_touches.Clone();
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Frame();
        }
    }

    // The player leaves: OnApplicationQuit to the running scripts. The host calls it before it
    // exits or resets the scene.
    public static void Quit()
    {
        Broadcast("OnApplicationQuit");
    }

    // Marks a hierarchy as an asset outside the scene: no messages, not found, not unloaded.
    // Call it on a fresh root before adding components and children.
    public static void MakePrefab(GameObject root)
    {
        root.m_prefab = true;
        RefreshHierarchy(root);
    }

    public static void SetKeys(params KeyCode[] held)
    {
        s_keys = new HashSet<KeyCode>(held ?? new KeyCode[0]);
    }

    // Touch i gets fingerId i.
    public static void SetTouches(params Vector2[] positions)
    {
        s_touches = (Vector2[])(positions ?? new Vector2[0]).Clone();
    }

    public static void SetScreen(int width, int height)
    {
        s_screenWidth = width;
        s_screenHeight = height;
    }

    // The first GUI.Button with this text in the next OnGUI pass returns true, once; the click is
    // dropped if that pass draws no such button.
    public static void ClickButton(string text)
    {
        s_pendingClicks.Add(text);
    }

    // For tests: destroys every object at once (OnDisable/OnDestroy are sent, exceptions only
    // logged), clears pending destroys and loads, input, GUI state, physics contacts, resets time
    // and the level. Host settings (LevelLoader, Levels, FrameDeltaTime, ThrowOnException,
    // Reachability, the web player values, screen size) and PlayerPrefs are left alone.
    public static void Reset()
    {
        bool throwOnException = ThrowOnException;
        ThrowOnException = false;
        try
        {
            for (int pass = 0; pass < 10 && s_objects.Count > 0; pass++)
            {
                foreach (GameObject go in s_objects.ToArray())
                {
                    if ((object)go.transform.m_parent == null)
                    {
                        DestroyNow(go);
                    }
                }
                s_objects.RemoveAll(go => go.m_destroyed);
            }
        }
        finally
        {
            ThrowOnException = throwOnException;
        }
        foreach (GameObject go in s_objects)
        {
            go.m_destroyed = true;
        }
        s_objects.Clear();
        s_pendingDestroy.Clear();
        s_pendingLevel = null;
        s_levelIndices.Clear();
        s_levelName = "";
        s_levelIndex = 0;
        s_keys = new HashSet<KeyCode>();
        s_previousKeys = new HashSet<KeyCode>();
        s_touches = new Vector2[0];
        s_previousTouches = new Vector2[0];
        s_guiLabels = new List<string>();
        s_guiButtons = new List<string>();
        s_pendingClicks.Clear();
        s_time = 0;
        s_levelLoadTime = 0;
        s_fixedAccumulator = 0;
        s_frameCount = 0;
        s_realtime.Restart();
        Time.fixedDeltaTime = 0.02f;
        Physics2D.Clear();
        Resources.Clear();
    }

    // ---- State ------------------------------------------------------------------------------

    internal static readonly List<GameObject> s_objects = new List<GameObject>();
    private static readonly List<Object> s_pendingDestroy = new List<Object>();
    internal static GameObject s_constructingFor;
    private static bool s_inFrame;
    internal static bool s_inFixedStep;
    private static bool s_loaderRunning;
    private static bool s_levelLoading;
    private static string s_pendingLevel;
    private static readonly Dictionary<string, int> s_levelIndices = new Dictionary<string, int>();
    internal static string s_levelName = "";
    internal static int s_levelIndex;
    internal static double s_time;
    internal static double s_levelLoadTime;
    private static double s_fixedAccumulator;
    private static int s_frameCount;
    internal static readonly Stopwatch s_realtime = Stopwatch.StartNew();
    internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
    internal static HashSet<KeyCode> s_previousKeys = new HashSet<KeyCode>();
    internal static Vector2[] s_touches = new Vector2[0];
    internal static Vector2[] s_previousTouches = new Vector2[0];
    internal static int s_screenWidth = 960;
    internal static int s_screenHeight = 640;
    private static List<string> s_guiLabels = new List<string>();
    private static List<string> s_guiButtons = new List<string>();
    internal static List<string> s_guiPassLabels;
    internal static List<string> s_guiPassButtons;
    internal static readonly List<string> s_pendingClicks = new List<string>();

    // ---- Objects and components ---------------------------------------------------------------

    internal static void Register(GameObject go)
    {
        s_objects.Add(go);
    }

    // Creates a component attached to go; no messages, no serialization defaults.
    internal static Component CreateComponent(GameObject go, Type type)
    {
        GameObject previous = s_constructingFor;
        s_constructingFor = go;
        Component component;
        try
        {
            component = (Component)Activator.CreateInstance(type, true);
        }
        finally
        {
            s_constructingFor = previous;
        }
        component.m_gameObject = go;
        go.m_components.Add(component);
        return component;
    }

    // A scene object that is alive and active in the hierarchy.
    internal static bool IsLive(GameObject go)
    {
        return (object)go != null && !go.m_destroyed && go.activeInHierarchy && !go.IsPrefab;
    }

    internal static void RefreshHierarchy(GameObject go)
    {
        if (go.m_destroyed)
        {
            return;
        }
        RefreshObject(go);
        foreach (Transform child in go.transform.m_children.ToArray())
        {
            RefreshHierarchy(child.m_gameObject);
        }
    }

    private static void RefreshObject(GameObject go)
    {
        foreach (Component c in go.m_components.ToArray())
        {
            RefreshComponent(c);
        }
    }

    // Sends Awake (once, when first live and no level is loading), then OnEnable / OnDisable
    // when the component's live-and-enabled state changed.
    internal static void RefreshComponent(Component c)
    {
        if (c.m_destroyed)
        {
            return;
        }
        MonoBehaviour script = c as MonoBehaviour;
        if (!c.m_awoken)
        {
            if (s_loaderRunning || !IsLive(c.m_gameObject))
            {
                return;
            }
            c.m_awoken = true;
            if (script != null)
            {
                Send(script, "Awake", null);
            }
        }
        bool enabled = !c.m_destroyed && c.IsEnabledForEngine && IsLive(c.m_gameObject);
        if (enabled && !c.m_enableSent)
        {
            c.m_enableSent = true;
            if (script != null)
            {
                Send(script, "OnEnable", null);
            }
            else
            {
                c.OnEngineEnable();
            }
        }
        else if (!enabled && c.m_enableSent)
        {
            DisableComponent(c);
        }
    }

    private static void DisableComponent(Component c)
    {
        c.m_enableSent = false;
        MonoBehaviour script = c as MonoBehaviour;
        if (script != null)
        {
            Send(script, "OnDisable", null);
        }
        else
        {
            c.OnEngineDisable();
        }
    }

    internal static void DestroyLater(Object obj)
    {
        if ((object)obj != null && !obj.m_destroyed && !s_pendingDestroy.Contains(obj))
        {
            s_pendingDestroy.Add(obj);
        }
    }

    private static void FlushDestroys()
    {
        while (s_pendingDestroy.Count > 0)
        {
            Object[] batch = s_pendingDestroy.ToArray();
            s_pendingDestroy.Clear();
            foreach (Object obj in batch)
            {
                DestroyNow(obj);
            }
        }
        s_objects.RemoveAll(go => go.m_destroyed);
    }

    internal static void DestroyNow(Object obj)
    {
        if ((object)obj == null || obj.m_destroyed)
        {
            return;
        }
        GameObject go = obj as GameObject;
        Component component = obj as Component;
        if ((object)go != null)
        {
            DestroyGameObject(go);
        }
        else if ((object)component != null)
        {
            if (component is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
                return;
            }
            DestroyComponent(component);
            component.m_gameObject.m_components.Remove(component);
        }
        else
        {
            obj.m_destroyed = true;
        }
    }

    // Children first; each component gets OnDisable (if enabled) and OnDestroy (if awoken).
    private static void DestroyGameObject(GameObject go)
    {
        Transform t = go.transform;
        foreach (Transform child in t.m_children.ToArray())
        {
            DestroyNow(child.m_gameObject);
        }
        foreach (Component c in go.m_components.ToArray())
        {
            DestroyComponent(c);
        }
        if ((object)t.m_parent != null)
        {
            t.m_parent.m_children.Remove(t);
            t.m_parent = null;
        }
        go.m_destroyed = true;
    }

    private static void DestroyComponent(Component c)
    {
        if (c.m_destroyed)
        {
            return;
        }
        if (c.m_enableSent)
        {
            DisableComponent(c);
        }
        if (c.m_awoken && c is MonoBehaviour)
        {
            Send((MonoBehaviour)c, "OnDestroy", null);
        }
        c.m_destroyed = true;
    }

    // ---- Messages -------------------------------------------------------------------------

    private sealed class Message
    {
        public MethodInfo Method;
        public bool TakesArgument;
    }

    private static readonly Dictionary<Type, Dictionary<string, Message>> s_messages = new Dictionary<Type, Dictionary<string, Message>>();

    // The most-derived declaration (public or not) with no parameter or the one Unity passes.
    private static Message FindMessage(Type type, string name, Type argumentType)
    {
        Dictionary<string, Message> byName;
        if (!s_messages.TryGetValue(type, out byName))
        {
            byName = new Dictionary<string, Message>();
            s_messages[type] = byName;
        }
        Message message;
        if (byName.TryGetValue(name, out message))
        {
            return message;
        }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; message == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(flags))
            {
                if (method.Name != name || method.IsGenericMethodDefinition)
                {
                    continue;
                }
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 1 && argumentType != null && parameters[0].ParameterType.IsAssignableFrom(argumentType))
                {
                    message = new Message { Method = method, TakesArgument = true };
                    break;
                }
                if (parameters.Length == 0 && message == null)
                {
                    message = new Message { Method = method };
                }
            }
        }
        byName[name] = message;
        return message;
    }

    internal static void Send(MonoBehaviour target, string name, object argument, Type argumentType = null)
    {
        Message message = FindMessage(target.GetType(), name, argumentType);
        if (message == null)
        {
            return;
        }
        try
        {
            message.Method.Invoke(target, message.TakesArgument ? new[] { argument } : null);
        }
        catch (TargetInvocationException e)
        {
            HandleException(e.InnerException ?? e);
        }
    }

    // Logged like Debug.LogException; rethrown when ThrowOnException is set.
    internal static void HandleException(Exception e)
    {
        Debug.LogException(e);
        if (ThrowOnException)
        {
            ExceptionDispatchInfo.Capture(e).Throw();
        }
    }

    // Sends a physics message to the awoken scripts of a live object (enabled or not, as Unity).
    internal static void SendToObject(GameObject go, string name, object argument, Type argumentType)
    {
        if (!IsLive(go))
        {
            return;
        }
        foreach (Component c in go.m_components.ToArray())
        {
            MonoBehaviour script = c as MonoBehaviour;
            if (script != null && script.m_awoken && !script.m_destroyed)
            {
                Send(script, name, argument, argumentType);
            }
        }
    }

    private static List<MonoBehaviour> LiveScripts(bool started)
    {
        List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        foreach (GameObject go in s_objects.ToArray())
        {
            if (!IsLive(go))
            {
                continue;
            }
            foreach (Component c in go.m_components)
            {
                MonoBehaviour script = c as MonoBehaviour;
                if (script != null && script.m_awoken && script.m_started == started && script.enabled && !script.m_destroyed)
                {
                    scripts.Add(script);
                }
            }
        }
        return scripts;
    }

    private static bool IsRunning(MonoBehaviour script)
    {
        return !script.m_destroyed && script.m_started && script.enabled && IsLive(script.m_gameObject);
    }

    private static void RunStarts()
    {
        foreach (MonoBehaviour script in LiveScripts(false))
        {
            if (!script.m_started && !script.m_destroyed && script.enabled && IsLive(script.m_gameObject))
            {
                script.m_started = true;
                Send(script, "Start", null);
            }
        }
    }

    private static void Broadcast(string name)
    {
        foreach (MonoBehaviour script in LiveScripts(true))
        {
            if (IsRunning(script))
            {
                Send(script, name, null);
            }
        }
    }

    // ---- Levels ---------------------------------------------------------------------------

    // Inside a frame (or a load) the load happens at the end of it, otherwise at once.
    internal static void RequestLevel(string name)
    {
        s_pendingLevel = name;
        if (!s_inFrame && !s_levelLoading)
        {
            RunPendingLevels();
        }
    }

    private static void RunPendingLevels()
    {
        while (s_pendingLevel != null)
        {
            string name = s_pendingLevel;
            s_pendingLevel = null;
            LoadLevelNow(name);
        }
    }

    private static void LoadLevelNow(string name)
    {
        s_levelLoading = true;
        try
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || (object)go.transform.m_parent != null || go.IsPrefab)
                {
                    continue;
                }
                if (!go.m_dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            int index;
            if (!s_levelIndices.TryGetValue(name, out index))
            {
                index = s_levelIndices.Count;
                s_levelIndices[name] = index;
            }
            s_levelName = name;
            s_levelIndex = index;
            s_levelLoadTime = s_time;
            s_loaderRunning = true;
            try
            {
                if (LevelLoader != null)
                {
                    LevelLoader(name);
                }
            }
            finally
            {
                s_loaderRunning = false;
            }
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed)
                {
                    RefreshObject(go);
                }
            }
        }
        finally
        {
            s_levelLoading = false;
        }
        // Objects destroyed while the level woke up are gone before its first frame.
        FlushDestroys();
    }
}
