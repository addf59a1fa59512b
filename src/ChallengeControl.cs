/*
 * Runs the challenge game mode. It keeps a list of map areas, each holding challenge groups, and
 * tracks which area, group and challenge is selected for menus and for play. Starting a challenge
 * goes through InitChallenge, which collects and sorts the challenge's checkpoint children, and
 * then SetupForStart, which resets the timer, places the player and spawns the prespawned targets
 * and the first groups. During play, OnCheckpointTriggered counts hits per sequence group and
 * calls IncrementCurrentCheckpoint, which spawns groups one step ahead of the one being driven. A
 * run ends in OnChallengeCompleted, or in TimeUp when the timer runs out, and is scored from the
 * remaining time and reported to saves, unlocks, analytics and leaderboards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using HeavyDutyInspector;

public class ChallengeControl : ControlBase
{
	#region Serialised Fields
	[SerializeField]
	[ReorderableList]
	List<ChallengeMapArea> m_challengeMapAreas;
	#endregion
	#region Do not change these during runtime.
	/// <summary>
	/// Selected area; every group, challenge and map query below reads through it, so Init must run
	/// before any of them.
	/// </summary>
	ChallengeMapArea m_currentMapArea = null;
	#endregion
	/// <summary>
	/// Tail of the chain of spawned sequence targets; each new spawn is linked after it with
	/// SetNextTarget. SetupForStart clears it so the first spawn of a run gets targeted.
	/// </summary>
	DriftTarget m_lastSpawned = null;
	/// <summary>
	/// First target past the multi-hit group now being driven. It is found on that group's first
	/// hit and targeted once the group is complete, and it is reset whenever a new group is
	/// spawned.
	/// </summary>
	DriftTarget m_nextTargetAfterGroup = null;

	/// <summary>
	/// Ordered course checkpoints, filled by InitChallenge and sorted by m_sequence. Only the first
	/// m_numSequenceCheckpoints entries are valid, with room for at most 50.
	/// </summary>
	ChallengeCheckPoint[] m_sequenceCheckPoints = new ChallengeCheckPoint[50];

	/// <summary>
	/// Checkpoints spawned all at once at start rather than in sequence. Only the first
	/// m_numPrespawnCheckpoints entries are valid.
	/// </summary>
	ChallengeCheckPoint[] m_prespawnCheckPoints = new ChallengeCheckPoint[50];
	
	[SerializeField]
	Challenge m_tutorialChallenge = null;

	/// <summary>
	/// Set when the completed challenge was the group's last main challenge and was passed for the
	/// first time; cleared by each InitChallenge.
	/// </summary>
	bool m_justCompletedGroup;
	Challenge m_currentChallenge;

	/// <summary>
	/// Group counters: hits so far in the group being driven, how many that group needs, and the
	/// size of the group most recently spawned ahead of it. IncrementCurrentCheckpoint shifts the
	/// next count into the current one.
	/// </summary>
	int m_numHitInCurrentGroup = 0;
	int m_numToHitInCurrentGroup = 0;
	int m_numToHitInNextGroup = 0;

	/// <summary>
	/// Cached in Init by CountStarsTotal and not recomputed afterwards.
	/// </summary>
	int m_starsTotal = 0;

	bool m_tutorialMode = false;
	public bool TutorialMode
	{
		get { return m_tutorialMode; }
		set { m_tutorialMode = value; }
	}


	int m_numPrespawnCheckpoints = 0;
	int m_numSequenceCheckpoints = 0;

	/// <summary>
	/// Index of the next sequence checkpoint to spawn, not of the one being driven.
	/// </summary>
	int m_currentCheckpointIndex = 0;
	
	UIHud.ChallengeHud m_hud = null;
	

	/// <summary>
	/// Returns null when the current group has no current challenge.
	/// </summary>
	public override string GetCurrendLeaderboardId()
	{
		if (GetCurrentChallengeGroup().GetCurrentChallenge())
			return GetCurrentChallengeGroup().GetCurrentChallenge().LeaderboardId;
		else
			return null;
	}

	public bool JustCompletedCurrentGroup
	{
		get { return m_justCompletedGroup; }
	}
	
	/// <summary>
	/// True for the area's last group; the &gt;= also covers an index past the end.
	/// </summary>
	public bool IsCurrentGroupFinalInLocation()
	{
		return m_currentMapArea.CurrentChallengeGroup >= m_currentMapArea.NumGroups - 1;
	}

	/// <summary>
	/// Also requires the current area's Index to equal the last list position.
	/// </summary>
	internal bool IsCurrentGroupLastInGame()
	{
		return IsCurrentGroupFinalInLocation()
			&& m_currentMapArea.Index == m_challengeMapAreas.Count - 1;
	}

	public int HighestUnlockedGroup
	{
		get { return m_currentMapArea.HighestUnlockedGroup; }
	}

	public int CurrentChallengeIndex
	{
		get { return GetCurrentChallengeGroup().CurrentChallengeIndex; }
	}
	
	public string CurrentChallengeGroupName
	{
		get { return GetCurrentChallengeGroup().DisplayName; }
	}
	
	public string CurrentChallengeName
	{
		get { return GetCurrentChallengeGroup().CurrentChallengeDisplayName; }
	}

	public int NumGroupsInCurrentArea
	{
		get { return m_currentMapArea.ChallengeGroups.Length; }
	}

	public override GameMode Mode
	{
		get { return GameMode.CHALLENGE; }
	}

	public ChallengeGroup UIGetGroup(int index)
	{
		if (m_currentMapArea.ChallengeGroups.InRange(index))
			return m_currentMapArea.ChallengeGroups[index];
		return null;
	}

	public ChallengeGroup UIGetSelectedGroup()
	{
		return m_currentMapArea.ChallengeGroups[m_currentMapArea.CurrentChallengeGroup];
	}

	/// <summary>
	/// The index is passed through ClampRange on the group array before it is stored.
	/// </summary>
	internal void UISetCurrentGroup(int currentGroupIndex) 
	{
		m_currentMapArea.CurrentChallengeGroup = m_currentMapArea.ChallengeGroups.ClampRange(currentGroupIndex);
	}

	internal int UIGetCurrentGroup()
	{
		return m_currentMapArea.CurrentChallengeGroup;
	}

	/// <summary>
	/// Out-of-range indices are clamped to the first or last area. Selecting an area also
	/// acknowledges its unlock and loads its map.
	/// </summary>
	internal void UISetCurrentChallengeMap(int currentMapIndex)
	{
		currentMapIndex = currentMapIndex.Clamp(0, m_challengeMapAreas.Count - 1);

		m_currentMapArea = m_challengeMapAreas[currentMapIndex];
		m_currentMapArea.AcknowledgeUnlock();
		MapAreaInfo toLoad = m_currentMapArea.MapArea;
		DriftGame.Instance.MapControl.LoadMap(toLoad);
	}

	private ChallengeGroup GetCurrentChallengeGroup()
	{
		return m_currentMapArea.GetCurrentChallengeGroup();
	}

	public void SetHud(UIHud.ChallengeHud hud)
	{
		m_baseHud = m_hud = hud;
	}
	
	/// <summary>
	/// Each area is initialised with its list position, the first area becomes current and the star
	/// total is cached. At least one area is required, since m_challengeMapAreas[0] is read.
	/// </summary>
	public override void Init()
	{
		m_numSequenceCheckpoints = 0;
				
		for (int i = 0; i < m_challengeMapAreas.Count; ++i)
		{
			m_challengeMapAreas[i].Init(i);
		}
		m_currentMapArea = m_challengeMapAreas[0];

		CountStarsTotal();
	}

	/// <summary>
	/// Formats a star threshold as seconds with two decimals. Returns an empty string when there is
	/// no current challenge or the threshold is not positive.
	/// </summary>
	public override string GetStarTime(StarRating rating)
	{
		if (GetCurrentChallengeGroup() != null && GetCurrentChallengeGroup().GetCurrentChallenge() != null)
		{
			float t = GetCurrentChallengeGroup().GetCurrentChallenge().GetStarTime(rating);

			if (t > 0f)
			{
				// Adding half a hundredth makes the truncating cast round to nearest: 12.346
				// becomes 12.351, giving 1235 hundredths, 12 whole seconds and 35, so "12.35".
				t += 0.005f;
				int totalHundredths = (int)(t * 100f);
				int wholeSeconds = totalHundredths / 100;
				int hundredths = totalHundredths - wholeSeconds * 100;
				StringBuilder builder = new StringBuilder(8);
				builder.AppendPositiveInt(wholeSeconds);
				builder.Append('.');
				// Pads single-digit hundredths: 3.05 gives 305, so 3 and 5, printed as "3.05".
				if (hundredths < 10)
					builder.Append('0');
				builder.AppendPositiveInt(hundredths);
				return builder.ToString();
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Needs InitChallenge to have run, since the timer reads m_currentChallenge. Each call counts
	/// as one more attempt in m_numRetries.
	/// </summary>
	public override void SetupForStart()
	{
		m_currentChallengeRating = m_currentChallengeRatingPrev = GetCurrentChallengeGroup().GetCurrentChallenge().GetSavedStarRating();
		m_lastGameRating = StarRating.NO_STARS;
		ClearCheckpoints();
		m_currentCheckpointIndex = 0;
		m_currentTarget = null;
		m_lastSpawned = null;
		m_numRetries++;

		m_time.Init(m_currentChallenge.m_startTime, m_soundTimeUp, m_soundTimeUpTick);
		if (m_hud != null)
			m_hud.m_uiTime.SetTime(m_time.TimeRemaining);

        DriftGame.Instance.SetupCamera();

		PrespawnCheckpoints();

		// The first sorted checkpoint only supplies the player's start pose and is never spawned,
		// so spawning begins at index 1.
		if (m_numSequenceCheckpoints > 0)
		{
			ChallengeCheckPoint target = m_sequenceCheckPoints[0];
			DriftGame.Instance.Player.SetupForStart(target.transform.localPosition, target.transform.rotation.eulerAngles.z);
			m_currentCheckpointIndex = 1;
			// Two calls keep spawning one group ahead. With sequences 0,1,1,2, the first call
			// spawns indices 1 and 2 and targets index 1. The second makes 2 the hit count for
			// that group and spawns index 3 as the final target.
			IncrementCurrentCheckpoint();

			IncrementCurrentCheckpoint();
		}
	}

	#region Message Recievers

	/// <summary>
	/// Called when a spawned target is hit. Failing targets end the run at once; others add their
	/// time extension and count toward the current group.
	/// </summary>
	public override void OnCheckpointTriggered(DriftTarget checkpoint)
	{
		if (checkpoint.Template.m_triggerFails)
		{
			ForceTimeUp();
			return;
		}

		AddTime(checkpoint.Template.m_timeExtension);
		// The strong cheer plays only for a positive extension when, after adding it, under two
		// seconds remain.
		if (checkpoint.Template.m_timeExtension > 0f && m_time.TimeRemaining < 2f)
		{
			SoundManager.PlaySound(m_soundCrowdCheerStrong);
		}
		DriftGame.Instance.Player.StartGoing();
		// The array is sorted by sequence, so its last entry holds the highest sequence.
		// Completing a group on a target of that sequence finishes the challenge.
		int maxSequence = m_sequenceCheckPoints[m_numSequenceCheckpoints - 1].m_sequence;
		m_numHitInCurrentGroup++;
		if (m_numHitInCurrentGroup >= m_numToHitInCurrentGroup)
		{
			if (checkpoint.CheckpointInfo.m_sequence == maxSequence)
			{
				// complete
				OnChallengeCompleted();
			}
			else
			{
				// set next group
				if (m_numToHitInCurrentGroup == 1
					&& checkpoint.NextTarget
					&& checkpoint.NextTarget.CheckpointInfo.m_sequence != checkpoint.CheckpointInfo.m_sequence)
				{
					
					checkpoint.NextTarget.SetTargetted();
					IncrementCurrentCheckpoint();
				}
				else if (m_nextTargetAfterGroup != null)
				{
					m_nextTargetAfterGroup.SetTargetted();
					IncrementCurrentCheckpoint();
				}
			}
		}
		else if(m_numHitInCurrentGroup == 1)
		{
			// count along to the next one that's not the same sequence
			DriftTarget nextToHitInGroup = checkpoint;
			while (m_nextTargetAfterGroup == null)
			{
				nextToHitInGroup = nextToHitInGroup.NextTarget;
				if (nextToHitInGroup == null)
					break;
				if (nextToHitInGroup.CheckpointInfo.m_sequence != checkpoint.CheckpointInfo.m_sequence)
				{
					m_nextTargetAfterGroup = nextToHitInGroup;
					break;
				}
			}
		}
	
	}

	/// <summary>
	/// Scores are remaining time in truncated hundredths: 12.349 seconds gives 1234.
	/// </summary>
	public static int TimeToScore(float time)
	{
		return (int)(time * 100f);
	}

	public override int GetScore()
	{
		return TimeToScore(m_time.TimeRemaining);
	}

	/// <summary>
	/// Failure path: the run is scored with AddScoreMeta(0) and submitted as not completed. It is
	/// reported to analytics with no stars and the attempt count, and the count then restarts.
	/// </summary>
	protected override void TimeUp()
	{
		base.TimeUp();
		
		DriftGame.Instance.Player.OnEventCompleted(false);
		DriftGame.Instance.GameOver();
		ChallengeGroup group = GetCurrentChallengeGroup();
		MasterAudio.PlaySound(m_soundFail);
		int scoreMeta = DriftGame.Instance.Player.AddScoreMeta(0);
		SubmitScore(group.GetCurrentChallenge(), scoreMeta, false);

		if (DriftGame.Instance.ModeControl.IsDailyEvent)
			DriftGame.Instance.OnPlayedDailyEvent(false);

		Analytics.RegisterEventChallenge( group.GetCurrentChallenge().Id, StarRating.NO_STARS, m_numRetries );

		m_numRetries = 0;
	}

 	private void OnChallengeCompleted()
 	{
 		SoundManager.PlaySound(m_soundSuccess);
		SoundManager.PlaySound(m_soundCrowdCheerStrong);


		// Tutorial completion clears tutorial mode and skips scoring, saving and submission
		// entirely.
		if (m_tutorialMode)
		{
			m_tutorialMode = false;
			DriftGame.Instance.OnTutorialComplete();
			return;
		}

		ChallengeGroup group = GetCurrentChallengeGroup();
		Challenge challenge = group.GetCurrentChallenge();

		DriftGame.Instance.Player.OnEventCompleted(true);

		m_time.Finalise();
		// The score and star rating come from the remaining time read after Finalise.
		int score = TimeToScore(m_time.TimeRemaining);
		int scoreMeta = DriftGame.Instance.Player.AddScoreMeta(score);
		m_lastGameRating = challenge.GetStarRating(score);

		// record challenge completed
        if (IsDailyEvent == false)
		{
			if (group.SetCurrentChallengePassed())
				m_justCompletedGroup = true;

			UpdateChallengePercComplete();
			m_currentMapArea.OnChallengeBeaten();
			// The current rating is replaced only when UpdateHighScore returns true; m_newBest is
			// filled by that call.
			if (GameSave.UpdateHighScore(score, scoreMeta, group.CurrentChallengeId, ref m_newBest))
				m_currentChallengeRating = m_lastGameRating;

			if (DriftGame.Instance.DevData != null)
			{
				// The reference score uses elapsed time, not the remaining-time score, with
				// LESS_THAN aggregation.
				DriftGame.Instance.DevData.SetReferenceScore(m_time.TimeElapsed, group.CurrentChallengeId, DevData.Aggregation.LESS_THAN);
			}

			DriftGame.Instance.OnStarEarned();

			DriftGame.Instance.ItemManager.Unlocks.ReportStar(challenge.Id, challenge.GetStarRating(score));
			DriftGame.Instance.ItemManager.Unlocks.ReportScore(challenge.Id, score);
			DriftGame.Instance.ItemManager.Unlocks.ReportProgression(group.Id, group.CurrentChallengeIndex);
		}
		else
		{
 			DriftGame.Instance.OnPlayedDailyEvent(true);
			DriftGame.Instance.OnStarEarned();
		}

		DriftGame.Instance.ItemManager.Unlocks.ReportDriveConditions(challenge.Id, DriftGame.Instance.Player.Stats, m_lastGameRating, score);
		Analytics.RegisterEventChallenge( group.GetCurrentChallenge().Id, m_lastGameRating, m_numRetries );

		DriftGame.Instance.Success();

		SubmitScore(challenge, scoreMeta, true);

		m_numRetries = 0;
 
 	}

	/// <summary>
	/// Recounts completed and total challenges over every area and stores an integer percentage: 7
	/// of 30 gives 700 / 30 = 23.
	/// </summary>
	void UpdateChallengePercComplete()
	{
		int chalTotal = 0;
		int chalCompleted = 0;

		for ( int i=0; i < m_challengeMapAreas.Count; ++i )
			m_challengeMapAreas[i].CountChallenges( ref chalCompleted, ref chalTotal );

		GameSave.SetChallengePecentComplete( (chalCompleted * 100) / chalTotal );
	}
	#endregion

	/// <summary>
	/// Prespawn targets are spawned and targeted at once, without linking or camera tracking. One
	/// tied to a special unlock is skipped once that unlock is owned.
	/// </summary>
	void PrespawnCheckpoints()
	{
		for (int i = 0; i < m_numPrespawnCheckpoints; ++i)
		{
			ChallengeCheckPoint checkpoint = m_prespawnCheckPoints[i];
			if (!string.IsNullOrEmpty(checkpoint.m_specialUnlock)
				&& DriftGame.Instance.ItemManager.Unlocks.IsUnlocked(checkpoint.m_specialUnlock))
				continue;

			// Uses the checkpoint's own template when set, otherwise the default template.
			DriftTarget nextTarget = Singleton<EntityManager>.Instance.Spawn("checkpoint"
				, checkpoint.m_template != null ? checkpoint.m_template.name : m_targetTemplateDefault.name
				, checkpoint.transform.localPosition
				, checkpoint.transform.localRotation) as DriftTarget;

			if (nextTarget != null)
			{
				nextTarget.SetCheckpointInfo(checkpoint);
				nextTarget.SetTargetted();
			}
		}
	}

	/// <summary>
	/// Spawns the run of same-sequence checkpoints starting at m_currentCheckpointIndex and moves
	/// the previously spawned group's size into the current count. Returns false when nothing is
	/// left to spawn.
	/// </summary>
	public bool IncrementCurrentCheckpoint()
	{
		if (m_currentCheckpointIndex < m_numSequenceCheckpoints)
		{
			m_nextTargetAfterGroup = null;

			m_numToHitInCurrentGroup = m_numToHitInNextGroup;

			m_numToHitInNextGroup = 0;

			m_numHitInCurrentGroup = 0;
			int sequence = -1;

				ChallengeCheckPoint checkPoint = m_sequenceCheckPoints[m_currentCheckpointIndex];
				sequence = checkPoint.m_sequence;
				m_numToHitInNextGroup = 1;
				// Counts the following entries that share the sequence. This relies on the sorted
				// array keeping each group contiguous.
				for (int i = m_currentCheckpointIndex + 1; i < m_numSequenceCheckpoints; ++i)
				{
					ChallengeCheckPoint nextCheckPoint = m_sequenceCheckPoints[i];
					if (nextCheckPoint.m_sequence == sequence)
					{
						m_numToHitInNextGroup++;
					}
					else
					{
						break;
					}
				}
			// True only for the first spawn since SetupForStart cleared m_lastSpawned. That target
			// becomes the active one; later spawns wait to be targeted on hits.
			bool first = m_lastSpawned == null;
			
			int lastIndexInGroup = m_currentCheckpointIndex + m_numToHitInNextGroup - 1;
			for (int i = m_currentCheckpointIndex; i < m_numSequenceCheckpoints && i <= lastIndexInGroup ; ++i)
			{
				ChallengeCheckPoint checkpoint = m_sequenceCheckPoints[i];
				if (checkpoint.m_sequence != sequence
					|| m_currentCheckpointIndex >= m_numSequenceCheckpoints)
					break;

				DriftTarget nextTarget = Singleton<EntityManager>.Instance.Spawn("checkpoint"
					, checkpoint.m_template != null ? checkpoint.m_template.name : m_targetTemplateDefault.name
					, checkpoint.transform.localPosition
					, checkpoint.transform.localRotation) as DriftTarget;

				
				if (nextTarget != null)
				{
					nextTarget.SetCheckpointInfo(checkpoint);

					// The last array entry is marked final.
					if (i == m_numSequenceCheckpoints - 1)
					{
						nextTarget.SetIsFinal();
					}
					// Targets are added to the camera unless debug free drive is on.
					if (DriftGame.Instance.Debug == null || DriftGame.Instance.Debug.m_freeDrive == false)
					{

						DriftGame.Instance.Camera.AddObject(nextTarget.gameObject, false, false);
					}
					if (m_lastSpawned != null)
					{
						// Links each spawn after the previous one, across group boundaries,
						// building the NextTarget chain that OnCheckpointTriggered walks.
						m_lastSpawned.SetNextTarget(nextTarget);
					}
					if (first && i == m_currentCheckpointIndex)
					{
						nextTarget.SetTargetted();
					}
					
					m_lastSpawned = nextTarget;
				}

				m_currentCheckpointIndex = m_currentCheckpointIndex + 1;
			}
			return true;
		}

		// With nothing left to spawn, the last spawned group's size still becomes the current
		// requirement.
		if (m_numToHitInNextGroup > 0)
			m_numToHitInCurrentGroup = m_numToHitInNextGroup;


		return false;
	}

	public bool IncrementCurrentChallenge()
	{
		return GetCurrentChallengeGroup().IncrementChallenge();
	}

	public bool IncrementCurrentGroup()
	{
		return m_currentMapArea.IncrementCurrentGroup();
	}

	/// <summary>
	/// Resets the attempt counter and loads the selected challenge. An index past the end logs an
	/// error and skips loading, but that index is still saved as last played.
	/// </summary>
	public void InitCurrentChallenge()
	{
		m_numRetries = 0;

		Challenge challenge = null;
		if (GetCurrentChallengeGroup().HasValidCurrentChallenge())
		{
			challenge = GetCurrentChallengeGroup().GetCurrentChallenge();
		}
		else
		{
			Debug.LogError("That was the last challenge");
		}
		if (challenge != null)
		{
			InitChallenge(challenge);
		}
		GetCurrentChallengeGroup().OnChallengeAttempted();
	}

	public void DebugInitChallenge(Challenge challenge)
	{
		InitChallenge(challenge);
	}

	public void InitTutorialChallenge()
	{
		m_tutorialMode = true;
		InitChallenge(m_tutorialChallenge);
	}
	/// <summary>
	/// Attempts that ended without TimeUp or completion are reported here as no-star analytics,
	/// before the base reset.
	/// </summary>
	public override void ClearCurrentGame()
	{
		ClearCheckpoints();
		m_numSequenceCheckpoints = 0;

		if ( m_numRetries > 0
			&& GetCurrentChallengeGroup() != null && GetCurrentChallengeGroup().GetCurrentChallenge() != null)
		{
			Analytics.RegisterEventChallenge( GetCurrentChallengeGroup().GetCurrentChallenge().Id, StarRating.NO_STARS, m_numRetries );
			m_numRetries = 0;
		}

		base.ClearCurrentGame();
	}
	/// <summary>
	/// Splits the challenge's direct child checkpoints into prespawn and sequence lists, each
	/// holding at most 50, then sorts the sequence list.
	/// </summary>
	private void InitChallenge(Challenge challenge)
	{
		m_currentChallenge = challenge;
		m_justCompletedGroup = false;
		ClearCheckpoints();
		m_time.Init(challenge.m_startTime, m_soundTimeUp, m_soundTimeUpTick);
		m_numSequenceCheckpoints = 0;
		m_numPrespawnCheckpoints = 0;
		for (int i = 0; i < challenge.transform.childCount; ++i)
		{
			Transform trans = challenge.transform.GetChild(i);
			ChallengeCheckPoint checkpoint = trans.GetComponent<ChallengeCheckPoint>();
			if (checkpoint != null)
			{
				if (checkpoint.IsPrespawn())
				{
					m_prespawnCheckPoints[m_numPrespawnCheckpoints++] = checkpoint;
				}
				else
				{
					m_sequenceCheckPoints[m_numSequenceCheckpoints++] = checkpoint;
				}
			}
		}
		ReorderCheckpoints();
	}

	/// <summary>
	/// Groups checkpoints by ascending m_sequence. For sequence 0, 1, 2 and so on, it swaps every
	/// match to the front of the unplaced part. With 2,0,1,0 the pass for 0 gives 0,0,1,2, and the
	/// passes for 1 and 2 leave it in place.
	/// </summary>
	private void ReorderCheckpoints()
	{
		int currentSequenceToFind = 0;
		int swapIndex = 0;
		while (swapIndex < m_numSequenceCheckpoints)
		{
			for (int i = swapIndex; i < m_numSequenceCheckpoints; ++i)
			{
				if (m_sequenceCheckPoints[i].m_sequence == currentSequenceToFind)
				{
					m_sequenceCheckPoints.Swap(swapIndex, i);
					swapIndex++;
				}
			}
			currentSequenceToFind++;
		}
	}

	internal bool HasNext()
	{
		return GetCurrentChallengeGroup().HasNext();
	}

	/// <summary>
	/// Searches every area by id and returns the first match.
	/// </summary>
	internal Challenge FindChallengeByName(string name)
	{
		Challenge foundChallenge;
		int foundGroupIndex;
		
		for ( int i=0; i < m_challengeMapAreas.Count; ++i )
		{
			if ( m_challengeMapAreas[i].FindChallengeById( name, out foundChallenge, out foundGroupIndex ) )
				return foundChallenge;
		}
		return null;
	}
	
	/// <summary>
	/// Each area's search writes group, so on a miss it holds what the last area wrote, or 0 when
	/// there are no areas.
	/// </summary>
	internal Challenge FindChallengeByName(string name, out int group)
	{
		group = 0;
		Challenge foundChallenge;

		for ( int i=0; i < m_challengeMapAreas.Count; ++i )
		{
			if ( m_challengeMapAreas[i].FindChallengeById( name, out foundChallenge, out group ) )
			{
				return foundChallenge;
			}
		}

		return null;
	}

	public ChallengeGroup FindGroupByName(string name)
	{
		for ( int i=0; i < m_challengeMapAreas.Count; ++i )
            for ( int j=0; j < m_challengeMapAreas[i].ChallengeGroups.Length; ++j )
            {
				if ( m_challengeMapAreas[i].ChallengeGroups[j].Id == name )
					return m_challengeMapAreas[i].ChallengeGroups[j];
            }
        return null;
    }

	/// <summary>
	/// Only challenge-mode events are accepted. The scan does not stop at a match, so each area
	/// holding the id is selected in turn and the last one stays current.
	/// </summary>
	internal void SetDailyEvent(EventBase currentEvent)
	{
		if (currentEvent.GetMode() != GameMode.CHALLENGE)
		{
			Debug.LogError("SetDailyEvent: currentEvent doesnt have a challenge");
			return;
		}
		string eventID = currentEvent.Id;

		for (int map = 0; map < m_challengeMapAreas.Count; ++map)
		{
			Challenge foundChallenge;
			int foundGroupIndex;
			if (m_challengeMapAreas[map].FindChallengeById(eventID, out foundChallenge, out foundGroupIndex))
			{
				UISetCurrentChallengeMap(map);
				UISetCurrentGroup(foundGroupIndex);
				GetCurrentChallengeGroup().UISetCurrentChallenge(currentEvent.Id);
			}
		}

	}

	public int NumMapAreas 
	{
		get { return m_challengeMapAreas.Count; }
	}

	internal ChallengeMapArea GetMapArea(int index)
	{
		if (index >= 0 && index < m_challengeMapAreas.Count)
			return m_challengeMapAreas[index];
		return null;
	}

	internal ChallengeMapArea GetMapArea(string id)
	{
		for (int i = 0; i < m_challengeMapAreas.Count; ++i)
		{
			if (m_challengeMapAreas[i].Id == id)
				return m_challengeMapAreas[i];
		}
		return null;
	}

	internal void StartChallengeFromLevelSelect()
	{
		SetAsDailyEvent(false);
		InitCurrentChallenge();
	}

	public override string GetCurrentEventName()
	{
		return CurrentChallengeName;
	}

	public override string GetCurrentEventId()
	{
		return GetCurrentChallengeGroup().CurrentChallengeId;
	}

	/// <summary>
	/// True while the tutorial challenge is the one last initialised.
	/// </summary>
	internal bool IsTutorial()
	{
		return m_currentChallenge == m_tutorialChallenge;
	}

	internal int GetStarsEarned()
	{
		int earned = 0;
		for (int i = 0; i < m_challengeMapAreas.Count; ++i)
		{
			earned += m_challengeMapAreas[i].GetStarsEarned();
		}
		return earned;
	}

	/// <summary>
	/// Starts at THREE_STAR and only lowers; the loop stops once NO_STARS is reached.
	/// </summary>
	internal StarRating GetLowestStarRating()
	{
		StarRating lowest = StarRating.THREE_STAR;
		
		for (int i = 0; i < m_challengeMapAreas.Count && lowest > StarRating.NO_STARS ; ++i)
		{
			m_challengeMapAreas[i].GetLowestStarRating(ref lowest);
		}

		return lowest;
	}

	private void CountStarsTotal()
	{
		int total = 0;

		for (int i = 0; i < m_challengeMapAreas.Count; ++i)
		{
			total += m_challengeMapAreas[i].GetStarsTotal();
		}
		m_starsTotal = total;
	}

	internal int GetStarsTotal()
	{
		return m_starsTotal;
	}
}
