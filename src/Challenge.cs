using UnityEngine;

/// <summary>
/// A timed challenge whose checkpoints are its ChallengeCheckPoint children. The score is the time
/// left in hundredths, and each star needs at least its star time left; a star time of 0 or less
/// means that star is not offered.
/// </summary>
public class Challenge : EventBase
{
	public float m_startTime = 10f;
	[SerializeField] private float m_oneStarTime;
	[SerializeField] private float m_twoStarTime;
	[SerializeField] private float m_threeStarTime;

	public override GameMode GetMode()
	{
		return GameMode.CHALLENGE;
	}

	public override UnlockAcknowledgementPoint AcknowlegePoint
	{
		get { return UnlockAcknowledgementPoint.CHALLENGE_SELECT; }
	}

	public float GetStarTime(StarRating rating)
	{
		switch (rating)
		{
			case StarRating.ONE_STAR:	return m_oneStarTime;
			case StarRating.TWO_STAR:	return m_twoStarTime;
			case StarRating.THREE_STAR:	return m_threeStarTime;
			default:					return 0f;
		}
	}

	/// <summary>
	/// The highest star whose time the score reaches: with star times 1, 3 and 5, a score of 400
	/// gives two stars.
	/// </summary>
	public override StarRating GetStarRating(int score)
	{
		for (StarRating rating = StarRating.THREE_STAR; rating > StarRating.NO_STARS; --rating)
		{
			float starTime = GetStarTime(rating);
			if (starTime > 0f && score >= ChallengeControl.TimeToScore(starTime))
			{
				return rating;
			}
		}
		return StarRating.NO_STARS;
	}
}
