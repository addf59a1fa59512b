// The host's print-outs: what the game holds and did, read through the game's own members.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Report
{
	static readonly string[] UNLOCKS = { "stars_chal_0_0", "stars_total_6", "all_three_stars", "drive_turbo", "grind_distance", "grind_daily", "purchase_pink", "tutorialComplete" };

	static DriftGame Game { get { return DriftGame.Instance; } }

	static void Line(string format, params object[] args)
	{
		Console.WriteLine("  " + string.Format(format, args));
	}

	public static void Print(string[] w)
	{
		switch (w[1])
		{
			case "game": PrintGame(); break;
			case "car": PrintCar(); break;
			case "run": PrintRun(); break;
			case "unlocks": PrintUnlocks(); break;
			case "daily": PrintDaily(); break;
			case "analytics": PrintAnalytics(); break;
			case "camera": PrintCamera(); break;
			case "map": PrintMap(float.Parse(w[2]), float.Parse(w[3])); break;
			case "entities": PrintEntities(); break;
			case "gui": Line("level {0}; labels [{1}]; buttons [{2}]", Application.loadedLevelName, string.Join(", ", Engine.GuiLabels), string.Join(", ", Engine.GuiButtons)); break;
			case "sounds": Line("played [{0}]", string.Join(", ", MasterAudio.PlayedLog)); MasterAudio.PlayedLog.Clear(); break;
			case "hud": PrintHud(); break;
			case "screen": PrintScreen(); break;
			case "devdata": PrintDevData(); break;
			case "items": PrintItems(); break;
			case "meta": PrintMeta(int.Parse(w[2])); break;
			case "pools": PrintPools(); break;
			case "services": PrintServices(); break;
			case "rules": PrintRules(float.Parse(w[2])); break;
			case "picks": PrintPicks(int.Parse(w[2])); break;
			default: throw new ArgumentException("Unknown report " + w[1]);
		}
	}

	static void PrintGame()
	{
		Line("games in the scene: {0}, starters left: {1}", Count<DriftGame>(), Count<Main>());
		if (Game == null)
			return;
		ItemManager items = Game.ItemManager;
		Line("version {0}; {1} cars, {2} maps; {3} challenge areas; {4} endless events", Game.Version, items.NumCarDefinitions,
			items.NumMapDefinitions, Game.GetChallengeControlData().NumMapAreas, Game.GetEndlessControlData().GetNumEndlessEvents());
		Line("map {0}, bounds {1}; player car {2}, colour {3}; camera settled {4}", Game.MapControl.CurrentArea.name, Game.Map.Bounds,
			Game.Player.CarDefinition.name, Game.Player.CarDefinition.GetSelectedColour(), Game.Camera.IsSettled());
		Line("stars {0} of {1}; services signed in {2} as {3}; daily event {4}", Game.GetStarsEarned(DriftGame.StarsEarnedSpecifier.TOTAL),
			Game.GetStarsTotal(DriftGame.StarsEarnedSpecifier.TOTAL), Game.GameServices.IsLoggedIn(), Game.GameServices.PlayerDisplayName, Game.DailyChallenge.GetEventStatus());
		Line("string STR_UNLOCK_DEFAULT = \"{0}\"; store ready {1}, game purchased {2}", Game.StringTable.GetValue("STR_UNLOCK_DEFAULT"),
			Game.StoreManager.IsReady(), Game.IsGamePurchased());
	}

	static int Count<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType<T>().Length;
	}

	static void PrintCar()
	{
		Car car = Game.Player;
		Rigidbody2D body = car.GetComponent<Rigidbody2D>();
		Line("drive {0}; going {1}; position {2}; speed {3:0.00}; heading {4:0}; stuck {5}; terrain {6}", car.Driver.DriveState, car.IsCarGoing(),
			car.Position, body.velocity.magnitude, car.transform.eulerAngles.z, car.IsStuck(), car.Get("m_currentTerrainType"));
		Line("sprite {0}; skid colour {1}, width {2:0.00}", car.GetComponent<SpriteRenderer>().sprite.name,
			(Color)car.GetSkidColor(), car.GetSkidWidth());
		StringBuilder presses = new StringBuilder();
		for (int i = 0; i < car.Stats.m_presses.Length; ++i)
			presses.Append(((Car.PlayStats.DriveStat)i) + "=" + car.Stats.m_presses[i] + " ");
		Line("stats: {0}distance {1:0.000} km", presses, car.Stats.DistanceKM);
	}

	static void PrintRun()
	{
		ControlBase mode = Game.ModeControl;
		if (mode == null)
		{
			Line("no run");
			return;
		}
		string id = mode.GetCurrentEventId();
		Line("{0} {1}{2}: failed {3}; time left {4}; score {5}; stars {6}, held {7}; new best {8}; saved best {9}", mode.Mode, id,
			mode.IsDailyEvent ? " (daily)" : "", Game.PlayFailed, mode.ModeTiming.String, mode.GetScore(), mode.GetRatingForLastGame(),
			mode.GetEarnedStarRating(), mode.IsNewBest, GameSave.GetHighScore(id));
		if (mode.Mode == GameMode.CHALLENGE)
		{
			ChallengeControl challenges = Game.GetChallengeControlData();
			Line("star times {0} / {1} / {2}; group progression {3}; percent complete {4}", challenges.GetStarTime(StarRating.ONE_STAR),
				challenges.GetStarTime(StarRating.TWO_STAR), challenges.GetStarTime(StarRating.THREE_STAR),
				GameSave.GetChallengeGroupProgression(challenges.UIGetSelectedGroup().Id), PlayerPrefs.GetInt("challengePercentComplete"));
		}
	}

	static void PrintUnlocks()
	{
		UnlockManager unlocks = Game.ItemManager.Unlocks;
		foreach (string id in UNLOCKS)
			Line("{0}: unlocked {1}, awaiting acknowledgement {2}; \"{3}\"", id, unlocks.IsUnlocked(id), unlocks.IsAcknowledgeRequired(id), unlocks.GetUnlockInstructions(id));
		foreach (UnlockAcknowledgementPoint point in new[] { UnlockAcknowledgementPoint.CHALLENGE_SELECT, UnlockAcknowledgementPoint.GARAGE, UnlockAcknowledgementPoint.ARENA_SELECT })
			Line("screen {0}: new badge {1}", point, unlocks.IsAcknowledgeRequired(point));
		Line("toast: {0} \"{1}\"", Program.Ui<UIUnlockToast>("toast").IsActive ? "showing" : "idle", Program.Ui<dfLabel>("text").Text);
		Line("instructions panel: \"{0}\" / \"{1}\"; buy button {2}, support-us button {3}", Program.Ui<dfLabel>("unlockName").Text,
			Program.Ui<dfLabel>("howToUnlock").Text, Program.Ui<dfControl>("buy").IsVisible, Program.Ui<dfControl>("supportUs").IsVisible);
	}

	static void PrintDaily()
	{
		DailyEvent daily = Game.DailyChallenge;
		EventBase ev = daily.GetDailyEvent();
		Line("status {0}; event {1}, next {2}; time left {3} ({4} s); can submit {5}; leaderboard {6} (sequence {7})", daily.GetEventStatus(),
			ev != null ? ev.Id : "none", daily.GetNextEventName(), daily.GetTimeTillNextString(), daily.GetSecondsRemaining(),
			daily.CanSubmit(), daily.GetLeaderboardId(), ((EventServerUpdate)daily.Get("m_serverUpdate")).Seq);
		Line("plays {0}; daily stars {1}; star in last play {2}; notification requests {3}", daily.GetNumPlays(), daily.GetStarsEarned(),
			daily.GotStarInLastPlay, IOSNotificationController.PermissionRequests);
		Line("news \"{0}\" {1}, new {2}", daily.News.GetNews(), daily.News.GetUrl(), daily.News.IsNewNews());
	}

	static void PrintAnalytics()
	{
		foreach (GA_Submit.Item item in GA_Queue.Items)
		{
			StringBuilder fields = new StringBuilder();
			List<string> keys = new List<string>();
			foreach (object key in item.Parameters.Keys)
				keys.Add((string)key);
			keys.Sort(StringComparer.Ordinal);
			foreach (string key in keys)
				fields.Append(key + "=" + item.Parameters[key] + " ");
			Line("{0}: {1}", item.Type, fields);
		}
		string archive = System.IO.Path.Combine(Application.persistentDataPath, new GA_Archive().FILE_NAME);
		Line("{0} queued; ads requested {1}; archived batches {2}", GA_Queue.Items.Count, GA_AdSupport.Requests.Count,
			System.IO.File.Exists(archive) ? System.IO.File.ReadAllLines(archive).Length : 0);
	}

	static void PrintCamera()
	{
		CameraController camera = Game.Camera;
		Line("camera at {0}, size {1:0.0}, car at {2}; settled {3}; nudge {4}", camera.transform.position,
			camera.GetComponent<Camera>().orthographicSize, Game.Player.Position, camera.IsSettled(), camera.Nudge.Offset);
		Camera2D view = camera.GetComponent<Camera2D>();
		MapDirection.Bits outside;
		bool inside = view.InBounds2D(Game.Player.Position, out outside);
		int seen = 0, count = 0;
		List<EntityBase>.Enumerator active;
		Singleton<EntityManager>.Instance.GetActiveEntities(Utils.StringToHash("checkpoint"), out active);
		for (; active.MoveNext(); count++)
			seen += view.InBounds2D(active.Current.transform.position) ? 1 : 0;
		Line("view west {0:0.0} east {1:0.0} south {2:0.0} north {3:0.0}; car in view {4} (outside to the {5}); checkpoints in view {6} of {7}; background {8}",
			view.BoundWest, view.BoundEast, view.BoundSouth, view.BoundNorth, inside, outside, seen, count, camera.GetComponent<Camera>().backgroundColor);
	}

	static void PrintMap(float x, float y)
	{
		Map map = Game.Map;
		Vector2 pos = new Vector2(x, y);
		Line("bounds {0}; ({1}, {2}) in bounds with padding 5: {3}; closest exit {4}, then {5}", map.Bounds, x, y,
			map.IsInBounds(pos, 5), map.GetClosestExitPoint(pos), map.GetClosestExitPoint(pos));
		Line("map material {0}; HQ {1}", Program.Ui<MeshRenderer>("background").material.name, !Game.IsNotHQMode());
	}

	static void PrintEntities()
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		List<EntityBase>.Enumerator active;
		Singleton<EntityManager>.Instance.GetActiveEntities(Utils.StringToHash("checkpoint"), out active);
		while (active.MoveNext())
		{
			string template = ((DriftTarget)active.Current).Template.name;
			counts[template] = counts.ContainsKey(template) ? counts[template] + 1 : 1;
		}
		StringBuilder text = new StringBuilder();
		foreach (KeyValuePair<string, int> pair in counts)
			text.Append(pair.Key + " x" + pair.Value + " ");
		Line("active checkpoints: {0}", text.Length > 0 ? text.ToString() : "none");
	}

	static void PrintHud()
	{
		Line("challenge timer \"{0}\"; endless timer \"{1}\", score \"{2}\"", Program.Ui<dfLabel>("challengeTime").Text, Program.Ui<dfLabel>("endlessTime").Text, Program.Ui<dfLabel>("endlessScore").Text);
		Line("result tally \"{0}\"; star sprite {1}; result buttons shown {2}", Program.Ui<dfLabel>("score").Text, Program.Ui<dfSprite>("star").SpriteName, Program.Ui<dfControl>("buttons").IsVisible);
		Line("tutorial arrow shown {0}; menu button opacity {1}, usable {2}; buy-game button shown {3}; support-us price \"{4}\"; title \"{5}\" at scale {6:0.00}",
			Program.Ui<dfControl>("tutorialArrow").IsVisible, Program.Ui<dfControl>("menuButton").Opacity, Program.Ui<dfControl>("menuButton").IsInteractive,
			Program.Ui<dfControl>("buyGame").IsVisible, Program.Ui<dfLabel>("cost").Text, Program.Ui<dfLabel>("title").Text, Program.Ui<dfLabel>("title").TextScale);
	}

	/// <summary>
	/// The screen widgets: the scale XScaleModifayer gave its art, and the art placed 16 pixels in
	/// from two corners of the main camera's view.
	/// </summary>
	static void PrintScreen()
	{
		Transform art = Program.Ui<Transform>("screenArt");
		art.ScreenPlacement(ScreenPosition.UpperLeft, new Vector2(16, 16));
		Vector3 upperLeft = art.position;
		art.ScreenPlacement(ScreenPosition.LowerRight, new Vector2(16, 16));
		Line("x-scaled art: scale {0:0.000} x {1:0.000}; art placed upper left at {2}, lower right at {3}; camera at {4}",
			Program.Ui<Transform>("xScaled").localScale.x, Program.Ui<Transform>("xScaled").localScale.y, upperLeft, art.position, Camera.main.transform.position);
	}

	static void PrintDevData()
	{
		Line("dev data saved: {0}", GameSave.GetDevData());
		foreach (IOSSocialManager.Mail mail in IOSSocialManager.SentMails)
			Line("mail \"{0}\": {1}", mail.Subject, mail.Body);
	}

	static void PrintItems()
	{
		ItemManager items = Game.ItemManager;
		for (int i = 0; i < items.NumCarDefinitions; ++i)
		{
			CarDefinition car = items.GetCarDefinition(i);
			StringBuilder physics = new StringBuilder();
			for (TerrainType t = TerrainType.ROAD; t < TerrainType.TOTAL; ++t)
				physics.Append(t + ":" + car.GetPhysicsPrefab(t).name + " ");
			Line("{0} \"{1}\": meta {2}, unlocked {3}, colour {4} ui {5}, tilts {6}..{7}, shadow {8}; {9}", car.Id, car.DisplayName,
				car.LeaderboardMetaIndex, car.IsUnlocked(), car.GetSelectedColour(), car.GetSelectedUISpriteResource(),
				car.GetTiltSprite(0).name, car.GetTiltSprite(4).name, car.ShadowSprite.name, physics);
		}
		for (int i = 0; i < items.NumMapDefinitions; ++i)
			Line("map {0}: index {1}, default terrain {2}, playlist {3}", items.GetMapDefinition(i).name, items.GetMapDefinition(i).Index,
				items.GetMapDefinition(i).DefaultTerrain, items.GetMapDefinition(i).MusicPlaylist);
		int carIndex = 0, colour = 0;
		GameSave.LoadCarSelection(ref carIndex, ref colour);
		Line("saved selection: car {0}, colour {1}; player drives {2}, menu image {3}", carIndex, colour, Game.Player.CarDefinition.Id, Game.Player.GetCarMenuImage().name);
	}

	static void PrintMeta(int score)
	{
		int withMeta = Game.Player.AddScoreMeta(score);
		int scoreOut, carIndex, colour;
		Car.InterpretScoreMeta(withMeta, out scoreOut, out carIndex, out colour);
		Line("score {0} with meta {1}: back to score {2}, car meta {3} ({4}), colour {5}", score, withMeta, scoreOut, carIndex,
			Game.ItemManager.GetCarDefinitionByLeaderboardIndex(carIndex).Id, colour);
	}

	static void PrintPools()
	{
		Transform manager = Singleton<EntityManager>.Instance.transform;
		for (int i = 0; i < manager.childCount; ++i)
		{
			Transform pool = manager.GetChild(i);
			if (pool.name.StartsWith("Pool"))
				Line("{0}: {1} idle, {2} active", pool.name.Substring(4), pool.childCount, manager.Find(pool.name.Substring(4)).childCount);
		}
	}

	static void PrintServices()
	{
		GameServices services = Game.GameServices;
		Line("provider {0}; signed in {1} as {2} ({3})", GameServices.Provider, services.IsLoggedIn(), services.Username, services.PlayerId);
		Line("achievements reported [{0}]", string.Join(", ", GooglePlayManager.Achievements));
	}

	static void PrintRules(float seconds)
	{
		TimerString timer = new TimerString();
		timer.SetTime(seconds);
		string text = timer.ToString();
		timer.SetAccuracy(TimerString.Accuracy.HUNDREDTHS);
		Line("{0} s shows as {1}, with hundredths {2}; as a challenge score {3}", seconds, text, timer, ChallengeControl.TimeToScore(seconds));
		RangeNormaliser range = new RangeNormaliser().Set("m_inputUpper", 100f);
		Line("normalised over 0..100: {0}; {1} degrees point along {2}, which heads {3:0.0} degrees", range.Normalise(seconds),
			seconds, seconds.DegreesToVector(), seconds.DegreesToVector().ToDegrees());
		Line("web site lock passes: {0}", WebUtils.WebUrlCheck());
	}

	static RegrowthSelector s_selector = new RegrowthSelector(3, new RegrowthSelectionParams(1f, 1f, 0f));

	/// <summary>
	/// Picks from three items as the prototype's spawn controller does: a picked item's chance drops
	/// to 0 and regrows over a second.
	/// </summary>
	static void PrintPicks(int picks)
	{
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < picks; ++i)
		{
			s_selector.Update();
			text.Append(s_selector.Select() + " ");
		}
		StringBuilder chances = new StringBuilder();
		foreach (RegrowthSelector.Selection selection in (RegrowthSelector.Selection[])s_selector.Get("m_selections"))
			chances.Append(selection.CurrentChance.ToString("0.00") + " ");
		Line("at {0:0.00} s picked {1}; chances now {2}", Time.time, text, chances);
	}
}
