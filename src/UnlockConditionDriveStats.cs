using System;
using UnityEngine;

/* This is unlocked when the particular drive event is completed and the stats specified below are true */

[Serializable]
public class UnlockConditionDriveStats : UnlockConditionBase
{

	/// <summary>
	/// With -1 any score counts, since every score passed in is at least that.
	/// </summary>
	private const int SCORE_ANY = -1;

	[SerializeField]
	private DrivingCondition m_conditions;
	[SerializeField]
	private StarRating m_starCondition;
	[SerializeField]
	private string m_event = string.Empty;
	[SerializeField]
	private int m_score = SCORE_ANY;

	internal bool ReportStats(string challengeGroup, Car.PlayStats stats, StarRating rating, int score)
	{
		if (m_locked)
		{
			// All four checks must pass; the event name must match exactly, case included.
			if (challengeGroup == m_event)
			{
				/* The event is the same */
				if (stats.IsConditionTrue(m_conditions))
				{
					/* The driving stats are right */
					if (rating >= m_starCondition)
					{
						/* The star rating is good enough */
						if (score >= m_score)
						{
							/* The score is good enough */
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Never opens at start-up; only a reported drive can unlock it.
	/// </summary>
	protected override bool EvaluateInitialIsUnlocked()
	{
		return false;
	}
}
