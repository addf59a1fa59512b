/*
 * Keeps the game's unlock conditions, which are set in the inspector, indexed by a hash of each
 * id, and turns gameplay reports into unlocks. Init must run first: it fills the map and restores
 * pending acknowledgements from the save. PostInit then asks each condition whether it is already
 * met. The Report methods pass stars, drive stats and grind amounts to the matching lists. Each
 * success goes through Unlock, which queues a toast, records what the player must acknowledge, and
 * reports analytics and achievements. Save writes the acknowledgement lists and grind progress
 * back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using HeavyDutyInspector;

public class UnlockManager : MonoBehaviour
{
	private const string ANALYTIC_EVENT_UNLOCK = "unlock";

	[SerializeField][SoundGroup] string m_soundUnlock = null;
	[SerializeField][ReorderableList] List<UnlockConditionBase> m_uniqueUnlocks = null;
	[ReorderableList][SerializeField] List<UnlockConditionStars> m_starUnlocks = null;
	[SerializeField][ReorderableList] List<UnlockConditionStarsTotal> m_starsTotalUnlocks = null;
	[SerializeField][ReorderableList] List<UnlockConditionAllStarsMin> m_allStarsMin = null;
	[SerializeField][ReorderableList] List<UnlockConditionDriveStats> m_driveStatsUnlocks = null;
	[ReorderableList][SerializeField] List<UnlockConditionGrindey> m_grindeyUnlocks = null;

	/// <summary>
	/// Unlocks the player has not yet seen. Save persists this list and Init restores it.
	/// </summary>
	[System.NonSerialized] List<UnlockConditionBase> m_acknowlegeUnlocks = new List<UnlockConditionBase>();
	/// <summary>
	/// Pending acknowledgement points, one added per qualifying unlock, so duplicates can appear.
	/// </summary>
	[System.NonSerialized] List<UnlockAcknowledgementPoint> m_acknowlegePoints = new List<UnlockAcknowledgementPoint>();

	/// <summary>
	/// A stack, so PopUntoasted hands out the most recent unlock first.
	/// </summary>
	[System.NonSerialized] Stack<UnlockConditionBase> m_untoasted = new Stack<UnlockConditionBase>();

	/// <summary>
	/// Keyed by Utils.StringToHash of the id. Assignment by indexer means a later entry with the
	/// same hash replaces an earlier one.
	/// </summary>
	[System.NonSerialized] Dictionary<int, UnlockConditionBase> m_unlockMap = new Dictionary<int, UnlockConditionBase>();
	StringBuilder m_idBuilder = new StringBuilder(32);

	public void Init()
	{
		for (int i = 0; i < m_uniqueUnlocks.Count; ++i)
		{
			m_unlockMap[Utils.StringToHash( m_uniqueUnlocks[i].Id )] = m_uniqueUnlocks[i];
		}
		
		for (int i = 0; i < m_starUnlocks.Count; ++i)
		{
			m_unlockMap[Utils.StringToHash( m_starUnlocks[i].Id )] = m_starUnlocks[i];
		}
		
		for (int i = 0; i < m_starsTotalUnlocks.Count; ++i)
		{
			m_unlockMap[Utils.StringToHash( m_starsTotalUnlocks[i].Id )] = m_starsTotalUnlocks[i];
		}

		for (int i = 0; i < m_driveStatsUnlocks.Count; ++i)
		{
			m_unlockMap[Utils.StringToHash( m_driveStatsUnlocks[i].Id )] = m_driveStatsUnlocks[i];
		}

		for (int i = 0; i < m_grindeyUnlocks.Count; ++i)
		{
			m_unlockMap[Utils.StringToHash( m_grindeyUnlocks[i].Id )] = m_grindeyUnlocks[i];
		}

		for (int i = 0; i < m_allStarsMin.Count; ++i)
		{
			m_unlockMap[Utils.StringToHash( m_allStarsMin[i].Id )] = m_allStarsMin[i];
		}
		
		JSONObject ackUnlocks = GameSave.GetAcknowledgeList();
		if (ackUnlocks != null && ackUnlocks.list != null)
		{
			for (int i = 0; i < ackUnlocks.list.Count; ++i)
			{
				UnlockConditionBase unlock;
				// Saved ids that match no configured condition are skipped.
				if (m_unlockMap.TryGetValue(Utils.StringToHash(ackUnlocks.list[i].str), out unlock))
				{
					m_acknowlegeUnlocks.Add(unlock);
					Debug.Log("Ack " + unlock.Id);
				}
			}
		}
		
		JSONObject ackPoints = GameSave.GetAcknowledgePointList();
		if (ackPoints != null && ackPoints.list != null)
		{
			for (int i = 0; i < ackPoints.list.Count; ++i)
			{
				// Points are saved as numbers and cast through int back to the enum.
				m_acknowlegePoints.Add((UnlockAcknowledgementPoint)(int)ackPoints[i].n);
			}
		}

		// Each Init call adds another handler, so Init should run once.
		DriftGame.Instance.GameServices.OnReconcileAchievements += GameServices_OnReconcileAchievements;
	}

	void GameServices_OnReconcileAchievements ()
	{
		// Re-sends the achievement for every already unlocked condition that has an achievement
		// id.
		foreach (var entry in m_unlockMap.Values)
		{
			if (!entry.IsLocked() && !string.IsNullOrEmpty( entry.GetAchievementId() ))
			{
				UnlockAchievement(entry);
			}
		}
	}
	
	public void PostInit()
	{
		foreach (var entry in m_unlockMap.Values)
		{
			// A condition already satisfied at startup goes through Unlock with acknowledgement.
			// Unlock has no effect if the condition is already unlocked.
			bool unlocked = entry.Init();
			if (unlocked)
			{
				Unlock( entry, true );
			}
		}
	}

	public bool IsUnlocked(string unlockId)
	{
		// The debug flag makes every id report as unlocked without changing any condition.
		if (DriftGame.Instance.Debug != null && DriftGame.Instance.Debug.m_unlockEveryThing)
		{
			return true;
		}
		
		UnlockConditionBase unlock;
		if (m_unlockMap.TryGetValue(Utils.StringToHash(unlockId), out unlock))
		{
			return !unlock.IsLocked();
		}
		
		Debug.LogError("Unlock " + unlockId + " was not recognised");
		return false;
	}

	/// <summary>
	/// Acknowledged means no longer waiting in the acknowledgement list. Unknown ids return true
	/// here but false from IsUnlocked.
	/// </summary>
	public bool IsAcknowledged(string unlockId)
	{
		UnlockConditionBase unlock;
		if (m_unlockMap.TryGetValue(Utils.StringToHash(unlockId), out unlock))
		{
			return !m_acknowlegeUnlocks.Contains(unlock);
		}
		
		Debug.LogError("Unlock " + unlockId + " was not recognised");
		return true;
	}

	public void AcknowledgeUnlock(string unlockId)
	{
		// The loop runs backwards so RemoveAt does not skip entries. Every entry with the id is
		// removed, and each one clears its whole acknowledgement point.
		for (int i = m_acknowlegeUnlocks.Count - 1; i >= 0; --i)
		{
			if (m_acknowlegeUnlocks[i].Id == unlockId)
			{
				AcknowledgeUnlockPoint( m_acknowlegeUnlocks[i].AcknowlegePoint );
				m_acknowlegeUnlocks.RemoveAt(i);
			}
		}
	}

	public void AcknowledgeUnlockPoint(UnlockAcknowledgementPoint acknowledgeId)
	{
		// Removes every copy of the point, even when other pending unlocks share it.
		for (int i = m_acknowlegePoints.Count - 1; i >= 0; --i)
		{
			if (m_acknowlegePoints[i] == acknowledgeId)
			{
				m_acknowlegePoints.RemoveAt(i);
			}
		}
	}

	internal bool AnyAcknowledgePointsActive()
	{
		return m_acknowlegePoints.Count > 0;
	}

	public bool IsAcknowledgeRequired(UnlockAcknowledgementPoint acknowledgeId)
	{
		for (int i = 0; i < m_acknowlegePoints.Count; ++i)
		{
			if (m_acknowlegePoints[i] == acknowledgeId)
			{
				return true;
			}
		}
		
		return false;
	}

	public bool IsAcknowledgeRequired(string unlockId)
	{
		// Compares Id strings directly instead of their hashes.
		for (int i = 0; i < m_acknowlegeUnlocks.Count; ++i)
		{
			if (m_acknowlegeUnlocks[i].Id == unlockId)
			{
				return true;
			}
		}

		return false;
	}
	
	public bool ReportUnlock(string unlockId)
	{
		UnlockConditionBase unlock;
		if (m_unlockMap.TryGetValue(Utils.StringToHash(unlockId), out unlock))
		{
			return Unlock( unlock );
		}
		
		return false;
	}

	bool Unlock(UnlockConditionBase unlock, bool needsAck = true, bool wasPurchased = false)
	{
		// Only a locked condition changes state, so the method returns true once per condition.
		if (unlock != null && unlock.IsLocked())
		{
			if (unlock.HasItem)
			{
				// The toast, acknowledgement and analytics apply only to conditions with an item.
				// SetUnlocked and the achievement apply to all of them.
				m_untoasted.Push( unlock );
				if (needsAck)
				{
					m_acknowlegeUnlocks.Add( unlock );
				}
				// Only points ordered before Unique in the enum are tracked as points.
				if (needsAck && unlock.AcknowlegePoint < UnlockAcknowledgementPoint.Unique)
				{
					m_acknowlegePoints.Add(unlock.AcknowlegePoint);
				}
				
				// Purchases skip the analytics event.
				if (!wasPurchased)
				{
					Analytics.RegisterEventUnlock( unlock.Id );
				}
			}
			unlock.SetUnlocked();
			UnlockAchievement( unlock );
			return true;
		}
		return false;
	}

	void UnlockAchievement(UnlockConditionBase unlock)
	{
		if (unlock != null && !string.IsNullOrEmpty( unlock.GetAchievementId() ))
		{
			SA_Singleton<GooglePlayManager>.instance.reportAchievementById( unlock.GetAchievementId() );
		}
	}


	/// <summary>
	/// Returns false and does nothing.
	/// </summary>
	public bool ReportProgression(string challengeGroup, int progress)
	{
		return false;
	}
	
	/// <summary>
	/// Returns false and does nothing.
	/// </summary>
	public bool ReportScore(string challengeId, int score)
	{
		return false;
	}
	
	public bool ReportStar(string challengeId, StarRating rating)
	{
		// Total-stars and all-stars-minimum conditions are told about every star. Per-challenge
		// conditions are told only when a challenge id is given. The result is false whatever
		// unlocks.
		for (int i = 0; i < m_starsTotalUnlocks.Count; ++i)
		{
			UnlockConditionStarsTotal unlock = m_starsTotalUnlocks[i];
			if (unlock.ReportStar())
			{
				Unlock( unlock );
			}
		}
		
		for (int i = 0; i < m_allStarsMin.Count; ++i)
		{
			UnlockConditionAllStarsMin unlock = m_allStarsMin[i];
			if (unlock.ReportStar())
			{
				Unlock( unlock );
			}
		}

		if (!string.IsNullOrEmpty(challengeId))
		{
			for (int i = 0; i < m_starUnlocks.Count; ++i)
			{
				UnlockConditionStars unlock = m_starUnlocks[i];
				if (unlock.ReportScore( challengeId, rating ))
				{
					Unlock( unlock );
				}
			}
		}
	
		return false;
	}
	
	public bool ReportDriveConditions(string eventId, Car.PlayStats stats, StarRating rating, int score)
	{
		// Returns false even when a condition unlocks.
		for (int i = 0; i < m_driveStatsUnlocks.Count; ++i)
		{
			UnlockConditionDriveStats unlock = m_driveStatsUnlocks[i];
			if (unlock.ReportStats( eventId, stats, rating, score ))
			{
				Unlock( unlock );
			}
		}

		return false;
	}

	public bool ReportGrind(UnlockConditionGrindey.GrindType grindType, float amountToAdd, bool uniqueGrind = false)
	{
		// Each grind condition is offered the type and amount, and the result is always false.
		for (int i = 0; i < m_grindeyUnlocks.Count; ++i)
		{
			UnlockConditionGrindey unlock = m_grindeyUnlocks[i];
			if (unlock.ReportGrind( grindType, amountToAdd ))
			{
				Unlock( unlock );
			}
		}
		return false;
	}

	internal UnlockConditionBase PopUntoasted()
	{
		if (m_untoasted.Count > 0)
		{
			// The sound plays only when there is an unlock to show.
			SoundManager.PlaySound(m_soundUnlock);
			return m_untoasted.Pop();
		}

		return null;
	}

	internal void Save()
	{
		GameSave.SaveAcknowledgeLists(m_acknowlegeUnlocks, m_acknowlegePoints);
		SaveGrind();
	}

	void SaveGrind()
	{
		for (int i = 0; i < m_grindeyUnlocks.Count; ++i)
		{
			UnlockConditionGrindey entry = m_grindeyUnlocks[i];
			entry.Save();
		}
	}

	internal string GetUnlockInstructions(string unlockId)
	{
		UnlockConditionBase unlock;
		if (m_unlockMap.TryGetValue(Utils.StringToHash(unlockId), out unlock))
		{
			// Unknown ids give an empty string and log nothing.
			return unlock.Instructions;
		}
		
		return string.Empty;
	}

	internal void RegisterUnlockItem(string unlockId, ItemBase itemBase)
	{
		UnlockConditionBase unlock;
		if (m_unlockMap.TryGetValue(Utils.StringToHash(unlockId), out unlock))
		{
			unlock.RegisterItem(itemBase);
		}
		else
			Debug.LogError("Unlock " + unlockId + " was not recognised");
	}
	
	internal bool ForceUnlock(string unlockId)
	{
		// Under the debug flag IsUnlocked is true, so nothing is forced.
		if (!IsUnlocked(unlockId))
		{
			UnlockConditionBase unlock;
			if (m_unlockMap.TryGetValue(Utils.StringToHash(unlockId), out unlock))
			{
				// Passing needsAck false skips acknowledgement entries. The toast and analytics
				// still happen when the condition has an item.
				return Unlock( unlock, false );
			}
		}
		
		return false;
	}

	internal void PurchaseUnlock(string productId, bool needsAck = true)
	{
		foreach (var unlock in m_unlockMap.Values)
		{
			// Several conditions can share one product id, and each matching locked one unlocks,
			// marked as purchased.
			if (!IsUnlocked(unlock.Id) && unlock.HasItem && unlock.Item.PurchaseUnlockProductId == productId)
			{
				Unlock( unlock, needsAck, true );
			}
		}
	}
}
