/*
 * End-to-end checks that start the game through the GameTest host, drive it with scripted Run
 * commands and Engine frame steps, then read back what the run left behind: saved scores,
 * progression, unlocks, UI labels, leaderboard rows, analytics and mailed data. Most tests begin
 * with StartGame and query the Game object it sets up. A few load a scene or pick a provider by
 * command instead. Results are read only after the commands have finished. ActiveCheckpoints
 * snapshots the checkpoints that are live at a moment, so a test can compare what was spawned or
 * despawned.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, run from the start through the example host's scene.
/// </summary>
public class JobTests : GameTest
{
	/// <summary>
	/// Walks the entity manager's active entities registered under the hash of "checkpoint" and
	/// casts each to DriftTarget. A new list is built on every call, so a snapshot taken before a
	/// despawn is not changed by later calls.
	/// </summary>
	static List<DriftTarget> ActiveCheckpoints()
	{
		List<DriftTarget> targets = new List<DriftTarget>();
		List<EntityBase>.Enumerator active;
		Singleton<EntityManager>.Instance.GetActiveEntities(Utils.StringToHash("checkpoint"), out active);
		while (active.MoveNext())
			targets.Add((DriftTarget)active.Current);
		return targets;
	}

	[Fact]
	public void StartMakesOneGameWithItsPartsEvenWhenMainLoadsAgain()
	{
		StartGame();
		// Reloading the main scene after the game is running must not leave a second DriftGame or
		// a lingering Main object.
		Application.LoadLevel(Scene.LEVEL_MAIN);
		// LoadLevel takes effect on a later frame in Unity, so frames are stepped before looking
		// the objects up.
		Engine.Frames(2);

		Assert.Single(Object.FindObjectsOfType<DriftGame>());
		Assert.Empty(Object.FindObjectsOfType<Main>());
		// Car index 1 must start locked, and its unlock text is the default format string filled
		// with the car's localised display name. Car index 0 is the player's car at start.
		CarDefinition blue = Game.ItemManager.GetCarDefinition(1);
		Assert.Same(Game.ItemManager.GetCurrentMapDefinition(), Game.MapControl.CurrentArea);
		Assert.Same(Game.ItemManager.GetCarDefinition(0), Game.Player.CarDefinition);
		Assert.True(Game.Player.IsMenuMode);
		Assert.False(blue.IsUnlocked());
		Assert.Equal(string.Format(Game.StringTable.GetValue("STR_UNLOCK_DEFAULT"), Game.StringTable.GetValue(blue.DisplayName)), blue.UnlockText);
		Assert.NotNull(Game.GameServices);
		Assert.False(Game.IsGamePurchased());
	}

	[Fact]
	public void ChallengeDrivenThroughItsCheckpointsSavesScoreStarsAndProgression()
	{
		StartGame();
		// The score must clear 500 and equal the high score saved under chal_0_0. A single
		// challenge raises group0 progression to 1 and grants its own star unlock, but not
		// all_three_stars.
		Run("challenge 0 0 0", "play 1500");

		ChallengeControl challenges = Game.GetChallengeControlData();
		Assert.False(Game.PlayFailed);
		Assert.Equal(StarRating.THREE_STAR, challenges.GetRatingForLastGame());
		Assert.True(challenges.GetScore() > 500);
		Assert.Equal(challenges.GetScore(), GameSave.GetHighScore("chal_0_0"));
		Assert.Equal(1, GameSave.GetChallengeGroupProgression("group0"));
		Assert.True(Game.ItemManager.Unlocks.IsUnlocked("stars_chal_0_0"));
		Assert.False(Game.ItemManager.Unlocks.IsUnlocked("all_three_stars"));

		// The same ChallengeControl instance is read after the bonus run, and its high score is
		// keyed by the current event id rather than the challenge's.
		Run("bonus 0 0 0", "play 1500");
		Assert.Equal("bonus_0_0", challenges.GetCurrentEventId());
		Assert.Equal(StarRating.TWO_STAR, challenges.GetRatingForLastGame());
		Assert.Equal(challenges.GetScore(), GameSave.GetHighScore("bonus_0_0"));
	}

	[Fact]
	public void ChallengeWhoseTimeRunsOutStopsTheCarAndFails()
	{
		StartGame();
		// A failed run saves no high score and adds no group progression, so both read 0.
		Run("challenge 0 0 1", "play 1500");

		Assert.True(Game.PlayFailed);
		Assert.True(Game.Player.IsStopped());
		Assert.Equal(0, GameSave.GetHighScore("chal_0_1"));
		Assert.Equal(0, GameSave.GetChallengeGroupProgression("group0"));
	}

	[Theory]
	[InlineData(EndlessRules.TIME_EXTENSION)]
	[InlineData(EndlessRules.TIME_EXTENSION_PER_5)]
	[InlineData(EndlessRules.TIME_EXTENSION_PER_5_MIXED)]
	[InlineData(EndlessRules.TIME_EXTENSION_SLALOM)]
	[InlineData(EndlessRules.TIME_EXTENSION_AVOISION)]
	[InlineData(EndlessRules.COLLECT_EM_ALL)]
	[InlineData(EndlessRules.COLLECT_EM_ALL_AVOISION)]
	[InlineData(EndlessRules.STAGED_COLLECT_ALL)]
	public void EndlessRuleSpawnsItsCheckpointsAndSavesTheBestScore(EndlessRules rule)
	{
		// A fixed seed makes the endless spawns repeat the same way for every rule in the theory.
		UnityEngine.Random.seed = 3;
		StartGame().StartEndless((int)rule);
		Assert.NotEmpty(ActiveCheckpoints());
		Run("play 6000");

		// The rule's int value indexes both StartEndless and Scene.ENDLESS_EVENTS, so the enum
		// order must match that array for the saved score to be found.
		string id = Scene.ENDLESS_EVENTS[(int)rule];
		Assert.False(Game.InPlay);
		Assert.True(GameSave.GetHighScore(id) > 0);
		Assert.Equal(Game.GetEndlessControlData().GetScore(), GameSave.GetHighScore(id));
	}

	[Fact]
	public void DailyEventFromTheServerIsPlayedAndOnlyItsFirstPlayEarnsTheStar()
	{
		using (EventServer server = new EventServer(EventServer.FindFreePort()))
		{
			server.Password = Scene.EventServerPassword;
			server.Events = new[] { "arena_timeext" };
			server.IntervalSeconds = 3600;
			server.ProtocolVersion = 1;
			// A fixed clock keeps the served event's timing independent of the wall clock.
			server.Clock = () => 1000000;
			server.News = new EventServer.NewsItem(4, "news", "http://127.0.0.1/a", "http://127.0.0.1/b");
			server.Start();
			Scene.EventServerUrl = server.Url;
			StartGame();
			// The event is fetched in the background. Each pass sleeps 20 ms and steps a frame,
			// giving up after 100 passes (about two seconds).
			for (int i = 0; i < 100 && !Game.DailyChallenge.HasValidEvent(); ++i)
			{
				Thread.Sleep(20);
				Engine.Frame();
			}
		}
		// The server is already disposed here, so the checks below rely only on what the game
		// fetched and kept.
		DailyEvent daily = Game.DailyChallenge;
		Engine.Frame();
		Assert.Equal(DailyEvent.EventStatus.OK, daily.GetEventStatus());
		Assert.Equal("arena_timeext", daily.GetDailyEvent().Id);
		Assert.True(daily.News.IsNewNews());

		Run("daily", "play 6000");
		Assert.True(Game.ModeControl.IsDailyEvent);
		Assert.Equal(1, daily.GetStarsEarned());
		// A second play raises the play count to 2, but the star stays at 1 both in the event and
		// in GameSave.
		Run("daily", "play 6000");
		Assert.Equal(2, daily.GetNumPlays());
		Assert.Equal(1, daily.GetStarsEarned());
		Assert.Equal(1, GameSave.GetDailyEventStars());
	}

	[Fact]
	public void UnlockEarnedInARunIsToastedAndAcknowledgedWhilePurchasesWaitForTheStore()
	{
		StartGame();
		// The two extra frames let the toast for the earned unlock appear before its label is
		// read.
		Run("challenge 0 0 0", "play 1500", "frames 2");

		UnlockManager unlocks = Game.ItemManager.Unlocks;
		Assert.Equal("Unlock Blue Comet", Game.transform.FindChildRecursive("toast").GetComponentInChildren<dfLabel>().Text);
		Assert.True(unlocks.IsAcknowledgeRequired(UnlockAcknowledgementPoint.GARAGE));
		Run("ack GARAGE", "restart");
		// Unlocks is fetched again after the restart, so the acknowledgement is checked as it
		// stands afterwards.
		unlocks = Game.ItemManager.Unlocks;
		Assert.False(unlocks.IsAcknowledgeRequired(UnlockAcknowledgementPoint.GARAGE));

		Run("car 6 0", "buy");
		Assert.Equal("car_red", Game.Player.CarDefinition.Id);
		// Reporting a purchase unlock by command throws, and only the store's completed purchase
		// grants it.
		Assert.Throws<System.ArgumentException>(() => Run("call DriftGame(Clone) ReportUnlock purchase_pink"));
		Assert.False(unlocks.IsUnlocked("purchase_pink"));
		Game.StoreManager.TestCompletePurchase("com.drift.car.pink");
		Assert.True(unlocks.IsUnlocked("purchase_pink"));
	}

	[Fact]
	public void ChosenCarAndColourAreSavedAndPackedIntoScores()
	{
		StartGame();
		Run("challenge 0 0 0", "play 1500", "car 1 1", "restart");

		Assert.Equal("car_blue", Game.Player.CarDefinition.Id);
		// The sprite name combines car id, colour index and a tilt frame.
		Assert.Equal("car_blue_1_tilt2", Game.Player.GetComponent<SpriteRenderer>().sprite.name);
		int score, car, colour;
		// AddScoreMeta packs car and colour into the score and InterpretScoreMeta splits them
		// back. Here 1234 with car 1 and colour 1 round-trips to 1234, 1, 1.
		Car.InterpretScoreMeta(Game.Player.AddScoreMeta(1234), out score, out car, out colour);
		Assert.Equal(new[] { 1234, 1, 1 }, new[] { score, car, colour });

		// A car with no prefab for some terrains can be chosen and left again.
		CarDefinition red = Game.ItemManager.GetCarDefinition(0);
		// The red car keeps only its road prefab. Choosing it and then blue must still end on
		// blue.
		red.Set("m_physicsPrefabs", new[] { red.GetPhysicsPrefab(TerrainType.ROAD) });
		Run("car 0 0", "car 1 1");
		Assert.Equal("car_blue", Game.Player.CarDefinition.Id);
	}

	[Fact]
	public void EntityManagerSpawnsByTemplateGrowsItsPoolAndDespawnsAllOfAType()
	{
		StartGame();
		EntityManager entities = Singleton<EntityManager>.Instance;
		for (int i = 0; i < 10; ++i)
			Assert.NotNull(entities.Spawn("checkpoint", "collect", new Vector3(i, 0, 0)));
		Assert.Null(entities.Spawn("checkpoint", "no such template", Vector3.zero));
		Assert.Equal(10, ActiveCheckpoints().Count);
		Assert.Equal("collect", ActiveCheckpoints()[9].Template.name);

		// DespawnAllOfType clears every checkpoint. The particle spawn after it checks that a
		// separate pool still works.
		entities.DespawnAllOfType("checkpoint");
		Assert.Empty(ActiveCheckpoints());
		Assert.NotNull(entities.SpawnParticle("mudSplash", Vector3.zero));

		// Each prototype scene's pool manager pools its sparks.
		foreach (string level in new[] { Scene.LEVEL_PROTO, Scene.LEVEL_PROTO_2 })
		{
			// Each proto scene needs a frame to load and InitPerProto to set up its pool before a
			// spark can be spawned.
			Run("level " + level, "frames 1", "call ProtoGame InitPerProto", "frames 1");
			GameObject spark = pelrinexPoolManager.Spawn("spark");
			// Unity's overloaded == treats a destroyed object as null, which Assert.NotNull would
			// not.
			Assert.False(spark == null);
			Assert.True(pelrinexPoolManager.PoolExists(spark));
		}
	}

	[Fact]
	public void CameraSettlesOnTheStartBeforeTheCountdownAndFollowsTheCar()
	{
		StartGame();
		Run("frames 5", "challenge 0 0 1");
		Assert.False(Game.Camera.IsSettled());
		Camera2D view = Game.Camera.GetComponent<Camera2D>();
		// While waiting for the start (at most 200 frames) the car must stay inside the camera
		// view on every frame. The countdown begins only once the camera has settled.
		for (int i = 0; i < 200 && Game.WaitingForStart; ++i)
		{
			Engine.Frame();
			Assert.True(view.InBounds2D(Game.Player.Position));
		}
		Assert.True(Game.IsCountingDown);
		Assert.True(Game.Camera.IsSettled());
		Assert.All(ActiveCheckpoints(), checkpoint => Assert.True(view.InBounds2D(checkpoint.GetPosition())));

		// After the start, 300 auto steps check that the view keeps following the car.
		for (int i = 0; i < 300; ++i)
		{
			Run("auto 1");
			Assert.True(view.InBounds2D(Game.Player.Position));
		}
	}

	[Fact]
	public void MapGivesBoundsAndTheClosestMudExitNotUsedLastTime()
	{
		Map map = StartGame().Map;
		// With a margin of 5, x = 27 is in bounds and x = 28 is not.
		Assert.True(map.IsInBounds(new Vector2(27, 0), 5));
		Assert.False(map.IsInBounds(new Vector2(28, 0), 5));
		// The same query gives a different exit on the second call, so the map remembers the exit
		// it last returned and skips it.
		Assert.Equal(new Vector2(8, 20), map.GetClosestExitPoint(new Vector2(9, 21)));
		Assert.Equal(new Vector2(0, 15), map.GetClosestExitPoint(new Vector2(9, 21)));
	}

	[Fact]
	public void HudShowsTimeAndScoreThenTheResultTalliesAndShowsStars()
	{
		StartGame();
		// The time label must already have text during the endless run.
		Run("endless 0", "auto 300");
		Assert.NotEqual("", Program.Ui<dfLabel>("endlessTime").Text);
		Run("play 6000", "frames 200");

		int score = Game.GetEndlessControlData().GetScore();
		Assert.Equal(score.ToString(), Program.Ui<dfLabel>("endlessScore").Text);
		Assert.Equal(score.ToString(), Program.Ui<dfLabel>("score").Text);
		// The star sprite is picked by indexing SPRITE_STARS with the rating's int value. A failed
		// run shows index 0.
		string stars = GameDefines.SPRITE_STARS[(int)Game.GetEndlessControlData().GetEarnedStarRating()];
		Assert.Equal(stars, Program.Ui<dfSprite>("star").SpriteName);

		Run("challenge 0 1 0");
		// Waiting until play starts keeps the frame count before the key presses fixed, so the car
		// fails the same way every time.
		while (!Game.InPlay)
			Engine.Frame();
		Run("frames 74", "keys 20 RIGHT", "frames 100");
		Assert.True(Game.PlayFailed);
		Assert.Equal("0", Program.Ui<dfLabel>("score").Text);
		Assert.Equal(GameDefines.SPRITE_STARS[0], Program.Ui<dfSprite>("star").SpriteName);
	}

	[Fact]
	public void SubmittedScoreComesBackOnTheLeaderboardWithItsCarAndColour()
	{
		StartGame();
		// Two runs of chal_0_0, the second with the blue car in colour 1, so the player's row must
		// carry the car and colour of the run holding the high score.
		Run("challenge 0 0 0", "play 1500", "car 1 1", "challenge 0 0 0", "play 1500");

		GameServicesLeaderboard board = Game.GameServices.GetLeaderboard();
		// This provider's board id has an lb_ prefix, while the Game Center test below uses the
		// bare challenge name.
		board.Init("lb_chal_0_0", GCBoardTimeSpan.ALL_TIME, GCCollectionType.GLOBAL);
		Assert.True(Game.GameServices.LoadLeaderboard(board));
		Assert.Equal(GameServicesLeaderboard.LoadState.LOADED, board.State);
		GameServicesLeaderboard.GameServicesLeaderboardRow row = board.GetRow(board.PlayerIndex);
		Assert.Equal(GameSave.GetHighScore("chal_0_0"), row.Score);
		Assert.Equal("car_blue", row.CarDefinition.Id);
		Assert.Equal(1, row.Colour);
	}

	[Fact]
	public void GameCenterScoreComesBackOnTheBoardNamedAfterTheChallengeWithItsColour()
	{
		Run("provider GAME_CENTER", "level main", "frames 2", "car 0 1", "challenge 0 0 0", "play 1500");

		GameServicesLeaderboard board = Game.GameServices.GetLeaderboard();
		board.Init("chal_0_0", GCBoardTimeSpan.ALL_TIME, GCCollectionType.GLOBAL);
		Assert.True(Game.GameServices.LoadLeaderboard(board));
		GameServicesLeaderboard.GameServicesLeaderboardRow row = board.GetRow(board.PlayerIndex);
		Assert.Equal(GameSave.GetHighScore("chal_0_0"), row.Score);
		Assert.Equal(1, row.Colour);
	}

	[Fact]
	public void AnalyticsEventsAreQueuedAndArchivedWhenSubmitted()
	{
		StartGame();
		Run("challenge 0 0 0", "play 1500");
		// Queued analytics items are mapped to their event_id parameter to check the attempt and
		// three-star events.
		List<string> events = GA_Queue.Items.ConvertAll(item => (string)item.Parameters["event_id"]);
		Assert.Contains("session:chal_0_0:star3", events);
		Assert.Contains("session:chal_0_0:attempt", events);

		string archive = Path.Combine(Application.persistentDataPath, new GA_Archive().FILE_NAME);
		// The archive is deleted first, so the text read below can only come from this run's
		// submission.
		File.Delete(archive);
		Run("frames 1600");
		Assert.Empty(GA_Queue.Items);
		Assert.Contains("session:chal_0_0:star3", File.ReadAllText(archive));
	}

	[Fact]
	public void PrototypeMenuLoadsScenesAndShowsTheBestScore()
	{
		Application.LoadLevel(Scene.LEVEL_PROTO);
		// UpdateHighScore is called with 150 and then 90, and the label must still show the better
		// score of 150.
		Run("click MENU", "click proto2", "call ProtoGame UpdateHighScore 150 proto2", "call ProtoGame UpdateHighScore 90 proto2", "frames 1");
		Assert.Equal(Scene.LEVEL_PROTO_2, Application.loadedLevelName);
		Assert.Contains("BEST:150", Engine.GuiLabels);
		Assert.Single(Object.FindObjectsOfType<ProtoGame>());

		Run("call Back GoBack");
		Assert.Equal(Scene.LEVEL_MENU, Application.loadedLevelName);
	}

	[Fact]
	public void DevDataKeepsTheBestReferenceScoreAndMailsIt()
	{
		StartGame();
		Run("challenge 0 0 0", "play 1500");
		DevData devData = Game.DevData;
		// With LESS_THAN aggregation the lower reference score, 1, is kept over 99.
		devData.SetReferenceScore(1f, "chal_0_0", DevData.Aggregation.LESS_THAN);
		devData.SetReferenceScore(99f, "chal_0_0", DevData.Aggregation.LESS_THAN);
		Run("click MAIL DEV DATA");

		// Only the most recent sent mail is parsed. Its JSON body must hold refScores.chal_0_0 =
		// 1.
		string mailed = IOSSocialManager.SentMails[IOSSocialManager.SentMails.Count - 1].Body;
		Assert.Equal(1f, new JSONObject(mailed)["refScores"]["chal_0_0"].n);
	}
}
