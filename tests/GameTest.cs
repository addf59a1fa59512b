using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine and an empty save, with the example's scene data, and
/// runs the game through the engine stand-in's frame loop.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "drift-tests"));
		Engine.Reset();
		Engine.ThrowOnException = true;
		Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Engine.LevelLoader = Scene.Load;
		Engine.Levels = Scene.LEVELS;
		Engine.IsWebPlayer = false;
		Scene.EventServerUrl = "";
		Scene.ServicesProvider = GameServices.GameServicesProvider.GOOGLE_PLAY;
		PlayerPrefs.DeleteAll();
		UnityEngine.Random.seed = 1;
		// Analytics keeps its submit time and queue in statics, which outlive a test.
		typeof(Analytics).GetField("m_lastSubmitTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0f);
		GA_Queue.Items.Clear();
	}

	protected static DriftGame Game { get { return DriftGame.Instance; } }

	/// <summary>
	/// Loads the main level and runs the first frames, so DriftGame has started.
	/// </summary>
	protected static DriftGame StartGame()
	{
		Application.LoadLevel(Scene.LEVEL_MAIN);
		Engine.Frames(2);
		return Game;
	}

	/// <summary>
	/// Runs job-file commands through the example host, e.g. Run("challenge 0 0 0", "play 1500").
	/// </summary>
	protected static void Run(params string[] commands)
	{
		foreach (string command in commands)
			Program.Run(command.Split(' '));
	}

	public void Dispose()
	{
		Engine.ThrowOnException = false;
		Engine.Reset();
	}
}
