// The start: plays the host's part for the game's scripts. It loads the levels Scene builds, runs
// the engine stand-in's frame loop with the scripted input of a job file, and prints what the game
// did. Usage: Example <job file>. See README.md for the commands a job file may hold.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	static EventServer s_server;
	static HashSet<EntityBase> s_targets = new HashSet<EntityBase>();
	static string s_state = "";

	public static int Main(string[] args)
	{
		if (args.Length != 1)
		{
			Console.WriteLine("Usage: Example <job file>, e.g. example/input/challenge.txt");
			return 2;
		}
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.LevelLoader = Scene.Load;
		Engine.Levels = Scene.LEVELS;
		try
		{
			foreach (string raw in File.ReadAllLines(args[0]))
			{
				string line = raw.Trim();
				if (line.Length > 0 && !line.StartsWith("#"))
				{
					Console.WriteLine("> " + line);
					Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
				}
			}
		}
		finally
		{
			if (s_server != null)
				s_server.Dispose();
			Engine.Quit();
			PlayerPrefs.Save();
		}
		return 0;
	}

	static DriftGame Game { get { return DriftGame.Instance; } }

	static int Int(string[] words, int index, int fallback = 0)
	{
		return words.Length > index ? int.Parse(words[index]) : fallback;
	}

	/// <summary>
	/// Runs one command of a job file.
	/// </summary>
	public static void Run(string[] w)
	{
		switch (w[0])
		{
			case "seed": UnityEngine.Random.seed = Int(w, 1); break;
			case "fresh": PlayerPrefs.DeleteAll(); File.Delete(Path.Combine(Application.persistentDataPath, new GA_Archive().FILE_NAME)); break;
			case "offline": Engine.Reachability = NetworkReachability.NotReachable; break;
			case "server": StartServer(w); break;
			case "provider": Scene.ServicesProvider = (GameServices.GameServicesProvider)Enum.Parse(typeof(GameServices.GameServicesProvider), w[1]); break;
			case "level": Application.LoadLevel(w[1]); break;
			case "frames": Frames(Int(w, 1)); break;
			case "keys": Frames(Int(w, 1), Keys(w, 2)); break;
			case "touch": Touch(w); break;
			case "auto": Auto(Int(w, 1), false); break;
			case "play": Auto(Int(w, 1), true); break;
			case "car":
				CarDefinition car = Game.ItemManager.GetCarDefinition(Int(w, 1));
				if (!car.IsUnlocked())
				{
					Run(new[] { "show-unlock", car.Id });
					Console.WriteLine("  " + car.Id + " is locked: " + Ui<dfLabel>("howToUnlock").Text);
					break;
				}
				car.UISetSelectedColour(Int(w, 2));
				Game.Player.UISetCarDefinition(car);
				break;
			case "challenge":
			case "bonus":
				Game.GetChallengeControlData().UISetCurrentChallengeMap(Int(w, 1));
				Game.GetChallengeControlData().UISetCurrentGroup(Int(w, 2));
				if (w[0] == "bonus")
					Game.GetChallengeControlData().UIGetSelectedGroup().UISetCurrentChallengeBonus(Int(w, 3));
				else
					Game.GetChallengeControlData().UIGetSelectedGroup().UISetCurrentChallenge(Int(w, 3));
				Game.StartChallenge();
				break;
			case "tutorial": Game.StartTutorial(); break;
			case "endless": Game.StartEndless(Int(w, 1)); break;
			case "daily": Game.DailyChallenge.StartEvent(); break;
			case "testdrive": Game.StartTestDrive(); break;
			case "hq": Game.SetHQMode(w[1] == "on"); break;
			case "click": Engine.ClickButton(string.Join(" ", w, 1, w.Length - 1)); Frames(1); break;
			case "show-unlock": Ui<UIUnlockInstructions>("instructions").ShowInstructions(Ui<UIItemSelectBase>("garage_" + w[1])); break;
			case "buy": Ui<UIUnlockInstructions>("instructions").PurchaseUnlock(); break;
			case "ack": Ui<UIUnlockAcknowledge>("ack_" + w[1]).Acknowledge(); break;
			case "news-read": Game.DailyChallenge.News.Acknowledge(); break;
			case "leaderboard": Leaderboard(w[1]); break;
			case "spawn": Print("spawned", Singleton<EntityManager>.Instance.Spawn(w[1], w[2], Position(w, 3))); break;
			case "particle": Print("spawned", Singleton<EntityManager>.Instance.SpawnParticle(w[1], Position(w, 2))); break;
			case "despawn-all": Singleton<EntityManager>.Instance.DespawnAllOfType(w[1]); break;
			case "restart": Engine.Quit(); Engine.Reset(); Application.LoadLevel(Scene.LEVEL_MAIN); Frames(2); break;
			case "sleep": System.Threading.Thread.Sleep(Int(w, 1)); break;
			case "call": Call(w); break;
			case "text": Ui<dfLabel>(w[1]).Text = string.Join(" ", w, 2, w.Length - 2); Frames(1); break;
			case "flash": Ui<Camera2D>("Camera").BackgroundFlash(float.Parse(w[1]), Color.white); break;
			case "print": Report.Print(w); break;
			default: throw new ArgumentException("Unknown command " + w[0]);
		}
	}

	/// <summary>
	/// A component on the game's child object of that name, such as a UI control.
	/// </summary>
	public static T Ui<T>(string name) where T : Component
	{
		return Game.transform.FindChildRecursive(name).GetComponent<T>();
	}

	/// <summary>
	/// What a GUI event binding does: calls a method of a component on the scene object of that
	/// name, with the words after it as arguments. The game's own object, which holds the unlock
	/// manager and the modes that report to it, is out of reach.
	/// </summary>
	static void Call(string[] w)
	{
		foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			System.Reflection.MethodInfo method = Array.Find(behaviour.GetType().GetMethods(), m => m.Name == w[2]
				&& m.GetParameters().Length == w.Length - 3 && Array.TrueForAll(m.GetParameters(), p => p.ParameterType.IsPrimitive || p.ParameterType == typeof(string)));
			if (behaviour.name == w[1] && method != null && behaviour.GetComponent<DriftGame>() == null)
			{
				object[] args = new object[w.Length - 3];
				for (int i = 0; i < args.Length; ++i)
					args[i] = Convert.ChangeType(w[i + 3], method.GetParameters()[i].ParameterType, CultureInfo.InvariantCulture);
				object result = method.Invoke(behaviour, args);
				if (method.ReturnType != typeof(void))
					Console.WriteLine("  " + w[2] + " returned " + (result ?? "nothing"));
				return;
			}
		}
		throw new ArgumentException("No " + w[2] + " on " + w[1]);
	}

	static Vector3 Position(string[] w, int index)
	{
		return new Vector3(float.Parse(w[index]), float.Parse(w[index + 1]), 0);
	}

	static KeyCode[] Keys(string[] w, int from)
	{
		List<KeyCode> keys = new List<KeyCode>();
		for (int i = from; i < w.Length; ++i)
			keys.Add(w[i] == "LEFT" ? KeyCode.LeftArrow : KeyCode.RightArrow);
		return keys.ToArray();
	}

	static void Touch(string[] w)
	{
		List<Vector2> touches = new List<Vector2>();
		for (int i = 2; i < w.Length; ++i)
		{
			string[] xy = w[i].Split(',');
			touches.Add(new Vector2(float.Parse(xy[0]), float.Parse(xy[1])));
		}
		Engine.SetTouches(touches.ToArray());
		Frames(Int(w, 1));
		Engine.SetTouches();
	}

	static void StartServer(string[] w)
	{
		s_server = new EventServer(EventServer.FindFreePort());
		s_server.Password = Scene.EventServerPassword;
		s_server.IntervalSeconds = Int(w, 1);
		List<string> events = new List<string>(w);
		int protocol = events.IndexOf("protocol");
		s_server.ProtocolVersion = protocol > 0 ? Int(w, protocol + 1) : 1;
		if (protocol > 0)
			events.RemoveRange(protocol, 2);
		s_server.Events = events.Count > 2 ? events.GetRange(2, events.Count - 2).ToArray() : new string[0];
		s_server.News = new EventServer.NewsItem(1, "Welcome to the daily events", "http://127.0.0.1/news", "http://127.0.0.1/news2");
		s_server.Start();
		Scene.EventServerUrl = s_server.Url;
		Console.WriteLine("event server stand-in at " + s_server.Url);
	}

	static void Frames(int n, params KeyCode[] keys)
	{
		Engine.SetKeys(keys);
		for (int i = 0; i < n; ++i)
		{
			Engine.Frame();
			Observe();
		}
		Engine.SetKeys();
	}

	/// <summary>
	/// The scripted player: steers toward the nearest checkpoint that does not end the run, turning
	/// when it is more than 15 degrees off the car's heading, and driving on to gain room when it is
	/// close beside or behind. With untilOver it stops when the run ends.
	/// </summary>
	static void Auto(int n, bool untilOver)
	{
		for (int i = 0; i < n; ++i)
		{
			if (untilOver && i > 0 && !Game.WaitingForStart && !Game.IsCountingDown && !Game.InPlay)
				break;
			Vector2 pos = Game.Player.Position;
			EntityBase nearest = null;
			foreach (EntityBase target in s_targets)
			{
				DriftTarget drift = target as DriftTarget;
				if (!drift.Template.m_triggerFails && (nearest == null || (drift.GetPosition() - pos).sqrMagnitude < (((DriftTarget)nearest).GetPosition() - pos).sqrMagnitude))
					nearest = drift;
			}
			KeyCode[] keys = new KeyCode[0];
			if (nearest != null)
			{
				Vector2 to = ((DriftTarget)nearest).GetPosition() - pos;
				float angle = Mathf.DeltaAngle(((Vector2)Game.Player.ForwardVector).ToDegrees(), to.ToDegrees());
				if (Mathf.Abs(angle) > 60 && to.magnitude < 4)
					angle = 0;
				if (angle > 15)
					keys = new[] { KeyCode.LeftArrow };
				else if (angle < -15)
					keys = new[] { KeyCode.RightArrow };
			}
			Frames(1, keys);
		}
	}

	/// <summary>
	/// Prints what changed in the last frame: the play state and checkpoint hits.
	/// </summary>
	static void Observe()
	{
		if (Game == null)
			return;
		string state = Game.WaitingForStart ? "waiting for the camera" : Game.IsCountingDown ? "countdown"
			: Game.InPlay ? "in play" : Game.IsTestDriving ? "test drive" : Game.ModeControl == null ? "menu"
			: Game.PlayFailed ? "game over (failed)" : "run over";
		if (state != s_state)
		{
			Log("state: " + state);
			s_state = state;
		}

		List<EntityBase>.Enumerator active;
		HashSet<EntityBase> now = new HashSet<EntityBase>();
		if (Singleton<EntityManager>.Instance.GetActiveEntities(Utils.StringToHash("checkpoint"), out active))
		{
			while (active.MoveNext())
				now.Add(active.Current);
		}
		foreach (EntityBase gone in s_targets)
		{
			if (!now.Contains(gone) && Game.ModeControl != null)
				Log(string.Format("checkpoint {0} left at {1}, time left {2:0.00}", ((DriftTarget)gone).Template.name, ((DriftTarget)gone).GetPosition(), Game.ModeControl.ModeTiming.TimeRemaining));
		}
		s_targets = now;
	}

	public static void Log(string text)
	{
		Console.WriteLine(string.Format("  [{0,6:0.00}s] {1}", Time.time, text));
	}

	static void Print(string what, EntityBase entity)
	{
		Console.WriteLine("  " + what + ": " + (entity != null ? entity.name + " at " + entity.transform.position : "nothing"));
	}

	static void Leaderboard(string boardId)
	{
		GameServicesLeaderboard board = Game.GameServices.GetLeaderboard();
		board.Init(boardId, GCBoardTimeSpan.ALL_TIME, GCCollectionType.GLOBAL);
		Game.GameServices.LoadLeaderboard(board);
		Frames(1);
		Console.WriteLine("  leaderboard " + boardId + ": " + board.State + ", " + board.NumRows + " rows, player row " + board.PlayerIndex);
		for (int i = 0; i < board.NumRows; ++i)
		{
			GameServicesLeaderboard.GameServicesLeaderboardRow row = board.GetRow(i);
			Console.WriteLine(string.Format("    #{0} {1}: score {2}, car {3}, colour {4}", row.Rank, row.Name, row.Score, row.CarDefinition.name, row.Colour));
		}
	}
}
