/*
 * Focused checks of single rules: drive stats and driving conditions, score packing, checkpoint
 * order and groups, star thresholds and times, the mode timer, the event server record and daily
 * status, unlock saving, time strings, a web address check, helper math, skid drawing, high scores
 * and terrain effects. Most build the object directly and call its methods. Tests that need the
 * running game call StartGame first. Some set private fields by name with Set or read them with
 * Get before checking the result.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on, related cases grouped.
/// </summary>
public class RuleTests : GameTest
{
	[Fact]
	public void PlayStatsCountEachNewStateDirectionChangesAndConditions()
	{
		StartGame();
		Car.Drive drive = new Car.Drive();
		Car.PlayStats stats = new Car.PlayStats();
		// The debug override forces each state in turn through UpdateDriveState. The repeated LEFT
		// is not a new state, so the conditions below find LEFT counted 2 times and TURBO once.
		foreach (DriveStateType state in new[] { DriveStateType.LEFT, DriveStateType.LEFT, DriveStateType.COAST, DriveStateType.LEFT, DriveStateType.RIGHT, DriveStateType.TURBO })
		{
			Game.Debug.m_driveOverride = state;
			drive.UpdateDriveState(DriveStateType.COAST);
			stats.UpdateDriveStats(drive);
		}
		Assert.Equal(new[] { 1, 2, 1, 1, 2, 3, 4 }, stats.m_presses);

		DrivingCondition condition = new DrivingCondition();
		condition.m_conditions = new DrivingCondition.Condition[0];
		// A condition with no entries is true.
		Assert.True(stats.IsConditionTrue(condition));
		condition.m_conditions = new[] { Condition(Car.PlayStats.DriveStat.LEFT, 2, ComparisonType.GREATER_OR_EQUAL), Condition(Car.PlayStats.DriveStat.TURBO, 1, ComparisonType.EQUAL) };
		Assert.True(stats.IsConditionTrue(condition));
		// Replacing the second entry shows that every entry must hold: two or fewer direction
		// changes make the whole condition false.
		condition.m_conditions[1] = Condition(Car.PlayStats.DriveStat.DIRECTION_CHANGES, 2, ComparisonType.GREATER);
		Assert.False(stats.IsConditionTrue(condition));
	}

	/// <summary>
	/// Builds one condition entry from a stat, a count and a comparison.
	/// </summary>
	static DrivingCondition.Condition Condition(Car.PlayStats.DriveStat stat, int count, ComparisonType comparison)
	{
		DrivingCondition.Condition condition = new DrivingCondition.Condition();
		condition.m_inputType = stat;
		condition.m_count = count;
		condition.m_comparison = comparison;
		return condition;
	}

	[Fact]
	public void ScoreMetaKeepsTheLastDigitOfCarAndColour()
	{
		int score, car, colour;
		// The last digit is the colour, the tens digit is the car, and the rest is the score:
		// 123437 splits into 1234, 3 and 7.
		Car.InterpretScoreMeta(123437, out score, out car, out colour);
		Assert.Equal(new[] { 1234, 3, 7 }, new[] { score, car, colour });

		// A meta index of 13 keeps only its last digit, so AddScoreMeta(50) reads back as 50, car
		// 3, colour 0.
		StartGame().ItemManager.GetCarDefinition(0).Set("m_leaderboardMetaIndex", 13);
		Car.InterpretScoreMeta(Game.Player.AddScoreMeta(50), out score, out car, out colour);
		Assert.Equal(new[] { 50, 3, 0 }, new[] { score, car, colour });
	}

	[Fact]
	public void ChallengeCheckpointsAreSortedBySequenceWhateverTheirOrder()
	{
		StartGame();
		Transform challenge = Game.transform.FindChildRecursive("chal_0_0");
		ChallengeCheckPoint first = challenge.GetChild(1).GetComponent<ChallengeCheckPoint>();
		ChallengeCheckPoint last = challenge.GetChild(4).GetComponent<ChallengeCheckPoint>();
		Vector3 firstPos = first.transform.localPosition;
		// Children 1 and 4 swap positions and their sequence numbers are reversed. The run must
		// still earn three stars, so checkpoints are ordered by m_sequence, not by child order.
		first.transform.localPosition = last.transform.localPosition;
		last.transform.localPosition = firstPos;
		first.m_sequence = 3;
		last.m_sequence = 1;

		Run("challenge 0 0 0", "play 1500");
		Assert.False(Game.PlayFailed);
		Assert.Equal(StarRating.THREE_STAR, Game.ModeControl.GetRatingForLastGame());
	}

	/// <summary>
	/// Counts a target as live only while it and its parents are active.
	/// </summary>
	static bool IsActive(DriftTarget target)
	{
		return target.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Places the car on the target and steps two frames so the hit registers.
	/// </summary>
	static void DriveThrough(DriftTarget target)
	{
		Game.Player.SetupForStart(target.GetPosition(), 0);
		Engine.Frames(2);
	}

	[Fact]
	public void ChallengeGroupIsTargettedAndDoneOnlyWhenEveryCheckpointInItIsHit()
	{
		StartGame();
		Run("challenge 0 0 0");
		while (!Game.InPlay)
			Engine.Frame();
		List<DriftTarget> spawned = new List<DriftTarget>();
		List<EntityBase>.Enumerator active;
		Singleton<EntityManager>.Instance.GetActiveEntities(Utils.StringToHash("checkpoint"), out active);
		while (active.MoveNext())
			spawned.Add((DriftTarget)active.Current);
		// The spawned checkpoints have sequences 1, 2 and 2, so two checkpoints share the second
		// group.
		Assert.Equal(new[] { 1, 2, 2 }, spawned.ConvertAll(t => t.CheckpointInfo.m_sequence).ToArray());

		// Hitting a sequence-2 checkpoint before sequence 1 does not take it.
		DriveThrough(spawned[1]);
		Assert.True(IsActive(spawned[1]));
		DriveThrough(spawned[0]);
		DriveThrough(spawned[2]);
		// The sequence-3 target is reached through NextTarget, since it is not among the first
		// spawns.
		DriftTarget last = spawned[2].NextTarget;
		Assert.Equal(3, last.CheckpointInfo.m_sequence);
		DriveThrough(last);
		// Sequence 3 stays active while one checkpoint of group 2 is still unhit.
		Assert.True(IsActive(last));
		// Once the missing group-2 checkpoint is hit, sequence 3 completes and play ends without
		// failing.
		DriveThrough(spawned[1]);
		DriveThrough(last);
		Assert.False(IsActive(last));
		Assert.False(Game.InPlay);
		Assert.False(Game.PlayFailed);
	}

	[Fact]
	public void StarRatingsFollowTheirThresholdsAndStarTimesRound()
	{
		StartGame();
		Challenge challenge = Game.GetChallengeControlData().FindChallengeByName("chal_0_0");
		// 500 gives three stars and 499 two. With m_oneStarTime set to 0, even 200 gives no stars.
		Assert.Equal(StarRating.THREE_STAR, challenge.GetStarRating(500));
		Assert.Equal(StarRating.TWO_STAR, challenge.GetStarRating(499));
		Assert.Equal(StarRating.NO_STARS, challenge.GetStarRating(99));
		challenge.Set("m_oneStarTime", 0f);
		Assert.Equal(StarRating.NO_STARS, challenge.GetStarRating(200));

		challenge.Set("m_twoStarTime", 12.347f).Set("m_threeStarTime", 3.004f);
		ChallengeControl control = Game.GetChallengeControlData();
		// Star times are printed with two decimals, so 12.347 becomes "12.35" and 3.004 becomes
		// "3.00". ONE_STAR gives an empty string.
		Assert.Equal("12.35", control.GetStarTime(StarRating.TWO_STAR));
		Assert.Equal("3.00", control.GetStarTime(StarRating.THREE_STAR));
		Assert.Equal("", control.GetStarTime(StarRating.ONE_STAR));

		EndlessInfo endless = Game.GetEndlessControlData().FindEndlessByName("arena_per5");
		// Endless arena_per5 steps up at 2, 5 and 6, and 0 gives no stars.
		Assert.Equal(new[] { StarRating.NO_STARS, StarRating.ONE_STAR, StarRating.TWO_STAR, StarRating.THREE_STAR },
			new[] { endless.GetStarRating(0), endless.GetStarRating(2), endless.GetStarRating(5), endless.GetStarRating(6) });
	}

	[Fact]
	public void ModeTimingCountsDownTicksStopsAtZeroAndTakesAddedTime()
	{
		ModeTiming timing = new ModeTiming();
		timing.Init(2.5f, "timeUp", "tick");
		// Update does nothing before StartTimer, so the full 2.5 remains.
		timing.Update();
		Assert.Equal(2.5f, timing.TimeRemaining);
		MasterAudio.PlayedLog.Clear();
		timing.StartTimer();
		for (int i = 0; i < 200; ++i)
			timing.Update();
		// Across 2.5 s the timer plays two ticks and then timeUp. The remaining time is clamped to
		// 0, while elapsed time stays near 2.5.
		Assert.Equal(new[] { "tick", "tick", "timeUp" }, MasterAudio.PlayedLog.ToArray());
		Assert.True(timing.IsTimeUp());
		Assert.Equal(0f, timing.TimeRemaining);
		Assert.InRange(timing.TimeElapsed, 2.49f, 2.53f);

		// Adding 1.5 s after time is up makes the timer running again and shows as "0:01.50".
		timing.AddTime(1.5f);
		Assert.False(timing.IsTimeUp());
		Assert.Equal("0:01.50", timing.String);
		// After Finalise the timer is inactive and a further Update leaves the remaining 1.5
		// untouched.
		timing.Finalise();
		timing.Update();
		Assert.False(timing.IsActive());
		Assert.Equal(1.5f, timing.TimeRemaining);
	}

	[Fact]
	public void EventServerUpdateIsValidWithinItsIntervalAndRollsOverToTheNextEvent()
	{
		EventServerUpdate update = new EventServerUpdate();
		Assert.False(update.IsValid());
		// A two-element reply is not enough to make the record valid. The six-element reply is
		// valid and carries protocol version 2 in its last element.
		update.UpdateFromServer(new JSONObject("[5, \"a\"]"));
		Assert.False(update.IsValid());
		update.UpdateFromServer(new JSONObject("[5, \"a\", \"b\", 1000, 3600, 2]"));
		Assert.True(update.IsValid());
		Assert.False(update.WantsUpdate());
		Assert.Equal(2, update.GetProtocolVersion());

		EventServerUpdate saved = new EventServerUpdate();
		// A fresh instance loads what UpdateFromServer stored and is valid on its own.
		saved.Load();
		Assert.Equal("a", saved.CurrentEvent);
		Assert.True(saved.IsValid());

		update.UpdateFromServer(new JSONObject("[5, \"a\", \"b\", -1, 3600, 2]"));
		// After rolling over, the next event becomes current, the sequence rises from 5 to 6, and
		// the play count resets to 0 both in memory and in GameSave.
		update.IncNumPlays();
		update.UpdateTimers();
		Assert.Equal("b", update.CurrentEvent);
		Assert.Equal(6, update.Seq);
		Assert.True(update.HasRolledOver());
		Assert.Equal(0, update.NumPlays);
		Assert.Equal(0, GameSave.LoadDailyEventPlays());

		update.UpdateFromServer(new JSONObject("[5, \"a\", \"b\", 4000, 3600, 2]"));
		Assert.False(update.IsValid());
	}

	[Fact]
	public void DailyEventStatusAsksForAnUpdateOnANewerProtocolAndTellsWhenOffline()
	{
		Run("server 86400 protocol 2 arena_timeext");
		StartGame();
		for (int i = 0; i < 100 && !Game.DailyChallenge.HasValidEvent(); ++i)
		{
			System.Threading.Thread.Sleep(20);
			Engine.Frame();
		}
		// The served protocol 2 gives UPDATE_REQUIRED once the event is fetched. Going offline
		// turns the status into NOT_CONNECTED.
		Assert.Equal(DailyEvent.EventStatus.UPDATE_REQUIRED, Game.DailyChallenge.GetEventStatus());
		Run("offline");
		Assert.Equal(DailyEvent.EventStatus.NOT_CONNECTED, Game.DailyChallenge.GetEventStatus());
	}

	[Fact]
	public void UnlocksAreSavedAndAcknowledgedAcrossARestart()
	{
		UnlockManager unlocks = StartGame().ItemManager.Unlocks;
		// Only the first report of an unlock returns true. A duplicate report returns false.
		Assert.True(unlocks.ReportUnlock("purchase_pink"));
		Assert.False(unlocks.ReportUnlock("purchase_pink"));
		Assert.False(unlocks.IsAcknowledged("purchase_pink"));
		Assert.True(unlocks.IsAcknowledgeRequired(UnlockAcknowledgementPoint.GARAGE));
		// The saved distance grind is 0.15, short of the unlock. Adding 0.1 after the restart
		// crosses the threshold, so grind progress survives Save.
		unlocks.ReportGrind(UnlockConditionGrindey.GrindType.DISTANCE, 0.1f);
		unlocks.ReportGrind(UnlockConditionGrindey.GrindType.DISTANCE, 0.05f);
		unlocks.Save();

		Run("restart");
		unlocks = Game.ItemManager.Unlocks;
		Assert.True(unlocks.IsUnlocked("purchase_pink"));
		Assert.False(unlocks.IsAcknowledged("purchase_pink"));
		Assert.False(unlocks.IsUnlocked("grind_distance"));
		unlocks.ReportGrind(UnlockConditionGrindey.GrindType.DISTANCE, 0.1f);
		Assert.True(unlocks.IsUnlocked("grind_distance"));
		unlocks.AcknowledgeUnlock("purchase_pink");
		Assert.True(unlocks.IsAcknowledged("purchase_pink"));
		Assert.False(unlocks.IsAcknowledgeRequired(UnlockAcknowledgementPoint.GARAGE));
		// An unknown id is never unlocked but counts as acknowledged.
		Assert.False(unlocks.IsUnlocked("no_such_unlock"));
		Assert.True(unlocks.IsAcknowledged("no_such_unlock"));
	}

	[Fact]
	public void TimerStringShowsItsAccuracy()
	{
		TimerString timer = new TimerString();
		// 3725.5 s is 1 h, 2 min and 5 s, and the half second is dropped at the default accuracy.
		timer.SetTime(3725.5f);
		Assert.Equal("1:02:05", timer.ToString());
		TimerString minutes = new TimerString();
		minutes.SetAccuracy(TimerString.Accuracy.MINUTES);
		minutes.SetTime(3725.5f);
		Assert.Equal("1:02", minutes.ToString());
		// Accuracy is set before the next SetTime, which then prints hundredths: 9.25 becomes
		// "0:09.25".
		timer.SetAccuracy(TimerString.Accuracy.HUNDREDTHS);
		timer.SetTime(9.25f);
		Assert.Equal("0:09.25", timer.ToString());
	}

	[Fact]
	public void WebSiteLockPassesOutsideTheWebPlayerAndInItOnlyFromTheListedAddress()
	{
		// Outside the web player the check passes without looking at any address.
		Assert.True(WebUtils.WebUrlCheck());
		Engine.IsWebPlayer = true;
		Engine.SrcValue = "web.unity3d";
		Engine.AbsoluteURL = "http://elsewhere.example/demo/0.9/web.unity3d";
		Assert.False(WebUtils.WebUrlCheck());
		Engine.AbsoluteURL = "http://studio.example/demo/0.9/web.unity3d";
		Assert.True(WebUtils.WebUrlCheck());
		// The file name counts too: a matching host with a different src value fails.
		Engine.SrcValue = "copy.unity3d";
		Assert.False(WebUtils.WebUrlCheck());
	}

	[Fact]
	public void RangeNormaliserMapsItsInputRangeOntoItsOutputRange()
	{
		RangeNormaliser range = new RangeNormaliser().Set("m_inputLower", 2f).Set("m_inputUpper", 4f)
			.Set("m_outputLower", 10f).Set("m_outputUpper", 20f);
		// Input 2..4 maps to 0..1 with clamping, so 1 gives 0, 3 gives 0.5 and 5 gives 1.
		// GetOutput(3) is 10 + 0.5 × 10 = 15.
		Assert.Equal(new[] { 0f, 0.5f, 1f }, new[] { range.Normalise(1), range.Normalise(3), range.Normalise(5) });
		Assert.Equal(15f, range.GetOutput(3));
	}

	[Fact]
	public void RegrowthSelectorDoesNotPickAnItemAgainUntilItRegrows()
	{
		Engine.Frames(1);
		RegrowthSelector selector = new RegrowthSelector(2, new RegrowthSelectionParams(1f, 1f, 0f));
		selector.Update();
		int first = selector.Select();
		selector.Update();
		// Right after a pick, the other item is chosen next.
		Assert.Equal(1 - first, selector.Select());
		selector.Update();
		Assert.Equal(0, selector.Select());

		Engine.Frames(50);
		List<int> picks = new List<int>();
		for (int i = 0; i < 8; ++i)
		{
			selector.Update();
			picks.Add(selector.Select());
		}
		// After 50 frames of regrowth, item 1 must come up at least once in eight picks.
		Assert.Contains(1, picks);

		// An item regrows only by the time since the last update, and is passed over while locked out.
		selector = new RegrowthSelector(2, new RegrowthSelectionParams(1f, 1f, 1.5f));
		// The first selection is read from the private array so it can be marked selected
		// directly.
		RegrowthSelector.Selection locked = ((RegrowthSelector.Selection[])selector.Get("m_selections"))[0];
		selector.Update();
		locked.Selected();
		selector.Update();
		Assert.Equal(0f, locked.CurrentChance);
		Engine.Frames(60);
		selector.Update();
		// With item 0 at zero chance and locked out, the selector returns item 1.
		Assert.Equal(1, selector.Select());
	}

	[Fact]
	public void CameraNudgeFadesItsOffsetOut()
	{
		CameraNudgeParams param = new CameraNudgeParams();
		param.m_magnitude = 2f;
		param.m_period = 0.2f;
		param.m_curve = AnimationCurve.Linear(0, 1, 1, 0);
		CameraNudge nudge = new CameraNudge();
		nudge.StartNudge(new Vector2(0, 5), param);
		nudge.UpdateNudge();
		// The offset points along the nudge direction (0, 5), so only y moves. After one update it
		// is 1.8, the magnitude 2 times the curve's 0.9.
		Assert.Equal(1.8f, nudge.Offset.y, 3);
		Assert.Equal(0f, nudge.Offset.x, 3);
		for (int i = 0; i < 10; ++i)
			nudge.UpdateNudge();
		// Ten more updates pass the period and the curve's end, leaving no offset.
		Assert.Equal(Vector2.zero, nudge.Offset);
	}

	[Fact]
	public void SkidLinesBuildUpAlphaOnTheirPixels()
	{
		Texture2D texture = new Texture2D(8, 8);
		// A default Color32 array clears every pixel to zero alpha.
		texture.SetPixels32(new Color32[64]);
		Map.TextureDrawContainer drawer = new Map.TextureDrawContainer();
		drawer.SetTex(texture);
		drawer.SetCol(new Color(1, 0, 0, 0.5f));
		LineDrawing.DrawWuLine(drawer, 1, 2, 5, 2, 0, 255, 8);
		LineDrawing.DrawWuLine(drawer, 3, 2, 3, 2, 0, 255, 8);

		// Alpha builds up: a pixel on the line gets 0.5, and pixel (3, 2), drawn twice, reaches 1.
		// Pixel (6, 2), past the line's end, stays untouched.
		Assert.Equal(1f, texture.GetPixel(1, 2).r);
		Assert.Equal(0.5f, texture.GetPixel(1, 2).a, 2);
		Assert.Equal(1f, texture.GetPixel(3, 2).a, 2);
		Assert.Equal(0f, texture.GetPixel(6, 2).a);
	}

	[Fact]
	public void GameSaveKeepsOnlyBetterScores()
	{
		bool newBest = false;
		// A score of 0 is not saved. Each call sets newBest, back to false when the score is not
		// better.
		Assert.False(GameSave.UpdateHighScore(0, 0, "e", ref newBest));
		Assert.True(GameSave.UpdateHighScore(50, 5000, "e", ref newBest));
		Assert.True(newBest);
		Assert.False(GameSave.UpdateHighScore(40, 4000, "e", ref newBest));
		Assert.False(newBest);
		Assert.Equal(50, GameSave.GetHighScore("e"));
	}

	[Fact]
	public void DrivingOnMudAndIntoTheHardWallChangeTerrainStickTheCarAndNudgeTheCamera()
	{
		StartGame().StartTestDrive();
		Game.Player.SetupForStart(new Vector3(0, 10, 0), 0);
		Game.Player.StartGoing();
		// Driving from (0, 10), the car gets at most 300 frames to reach mud. Entering mud plays
		// mudEnter, and after 30 frames the skid colour is redder than blue by more than 0.1.
		for (int i = 0; i < 300 && !TerrainType.MUD.Equals(Game.Player.Get("m_currentTerrainType")); ++i)
			Engine.Frame();
		Assert.Equal(TerrainType.MUD, Game.Player.Get("m_currentTerrainType"));
		Assert.Contains("mudEnter", MasterAudio.PlayedLog);
		Engine.Frames(30);
		Color mud = Game.Player.GetSkidColor();
		Assert.True(mud.r > mud.b + 0.1f);

		bool nudged = false;
		// Within 150 frames the car must get stuck at the hard wall. The camera nudge offset must
		// be non-zero on at least one of those frames.
		for (int i = 0; i < 150 && !Game.Player.IsStuck(); ++i)
		{
			Engine.Frame();
			nudged |= Game.Camera.Nudge.Offset != Vector2.zero;
		}
		Assert.True(Game.Player.IsStuck());
		Assert.True(nudged);
		Engine.Frames(50);
		// Fifty frames after sticking, the car has still not passed y = 28.
		Assert.True(Game.Player.Position.y < 28f);
	}
}
