/*
 * Unlock condition met by earning at least m_rating stars on the challenge or endless mode named
 * m_ratingChallengeId. ReportScore checks a fresh result, and EvaluateInitialIsUnlocked checks
 * saved ratings. Neither one unlocks; each only returns whether the condition is met.
 */
using UnityEngine;

[System.Serializable]
public class UnlockConditionStars : UnlockConditionBase
{
    [SerializeField]
    private StarRating m_rating;

    [SerializeField]
    private string m_ratingChallengeId = string.Empty;

    internal bool ReportScore(string challengeId, StarRating rating)
    {
        // Reports from other challenges, and reports after the condition is already unlocked, are
        // ignored.
        if (m_locked && challengeId == m_ratingChallengeId)
        {
            if (rating >= m_rating)
            {
                return true;
            }
        }
        return false;
    }

    protected override bool EvaluateInitialIsUnlocked()
    {
        // Challenges are searched first; endless modes are tried only when no challenge has that
        // name. If neither exists, the result is false.
        Challenge _challenge = DriftGame.Instance.GetChallengeControlData().FindChallengeByName(m_ratingChallengeId);
        if (_challenge != null)
        {
            return _challenge.GetSavedStarRating() >= m_rating;
        }
        else
        {
            EndlessInfo _endless = DriftGame.Instance.GetEndlessControlData().FindEndlessByName(m_ratingChallengeId);
            if (_endless != null)
            {
                return _endless.GetSavedStarRating() >= m_rating;
            }
        }

        return false;
    }
}
