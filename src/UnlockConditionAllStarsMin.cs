/*
 * Met when the challenge data's lowest star rating reaches m_starsMin, which is three stars by
 * default.
 */
using System;
using UnityEngine;

[Serializable]
public class UnlockConditionAllStarsMin : UnlockConditionBase
{
	[SerializeField]
	private StarRating m_starsMin = StarRating.THREE_STAR;

	internal bool ReportStar()
	{
		// True only while locked and now met; this leaves m_locked as it is.
		if (m_locked)
		{
			if (EvaluateInitialIsUnlocked())
			{
				return true;
			}
		}

		return false;
	}

	protected override bool EvaluateInitialIsUnlocked()
	{
		StarRating lowestStarRating = DriftGame.Instance.GetChallengeControlData().GetLowestStarRating();

		return lowestStarRating >= m_starsMin;
	}
}
