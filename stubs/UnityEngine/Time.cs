// Stand-in for Unity's Time: simulated time driven by Engine.Frame.
namespace UnityEngine;

public static class Time
{
    private static float s_fixedDeltaTime = 0.02f;

    // Inside FixedUpdate and the physics callbacks this is fixedDeltaTime, as in Unity.
    public static float deltaTime => Engine.s_inFixedStep ? s_fixedDeltaTime : Engine.FrameDeltaTime;
    public static float fixedDeltaTime { get => s_fixedDeltaTime; set => s_fixedDeltaTime = value; }
    public static float time => (float)Engine.s_time;
    public static float timeSinceLevelLoad => (float)(Engine.s_time - Engine.s_levelLoadTime);
    public static float realtimeSinceStartup => (float)Engine.s_realtime.Elapsed.TotalSeconds;
    public static int frameCount => Engine.FrameCount;
}
