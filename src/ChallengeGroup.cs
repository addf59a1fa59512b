/*
 * Holds one group's ordered main challenges followed by its bonus challenges, addressed by one
 * index where values at or past NumChallenges fall into the bonus array. Progress is read from and
 * written to GameSave under the object's name as a count of challenges beaten. The last played
 * index is saved on each attempt and restored by Init. Star queries combine that count with each
 * challenge's saved rating.
 */
using UnityEngine;

public class ChallengeGroup : ItemBase
{
	[SerializeField]
	MapAreaInfo m_mapArea = null; 
	[SerializeField]
	Challenge[] m_challenges = null;
	[SerializeField]
	Challenge[] m_bonusChallenges = null;
	[SerializeField]
	Vector2 m_menuCameraPos = Vector2.zero;
	[SerializeField]
	[HeavyDutyInspector.Comment("Used for calculating challenge star times")]
	float m_editorDifficultyMod = 1f;

	public override UnlockAcknowledgementPoint AcknowlegePoint
	{
		get { return UnlockAcknowledgementPoint.CHALLENGE_SELECT; }
	}

	/// <summary>
	/// Shared index over both arrays: main challenges first, then bonus.
	/// </summary>
	int m_currentChallengeIndex = 0;

	public Vector2 MenuCameraPos
	{
		get { return m_menuCameraPos; }
	}

	public MapAreaInfo MapArea
	{
		get { return m_mapArea; }
	}

	public float EditorDifficultyMod
	{
		get { return m_editorDifficultyMod; }
	}
    
	public bool CurrentChallengeIsBonus
	{
		get { return m_currentChallengeIndex >= NumChallenges; }
	}

	public string CurrentChallengeDisplayName
	{
		get
		{
			Challenge ch = GetCurrentChallenge();
			if (ch) return ch.DisplayName; else return string.Empty;
		}
	}

	public string CurrentChallengeId
	{
		get 
		{
			Challenge ch = GetCurrentChallenge();
			if (ch) return ch.Id; else return string.Empty;
		}
	}

	public int NumChallenges
	{
		get { return m_challenges.Length; }
	}

	public int NumChallengesBonus
	{
		get { return m_bonusChallenges.Length; }
	}

	public int NumChallengesTotal
	{
		get { return NumChallenges + NumChallengesBonus; }
	}

	public int NumCompleted
	{
		// Saved progression clamped to 0..NumChallengesTotal.
		get { return GameSave.GetChallengeGroupProgression(name).Clamp(0, NumChallengesTotal); }
	}

	public bool HasNext()
	{
		// With 5 main and 2 bonus challenges, index 6 is last, so HasNext is false there.
		return m_currentChallengeIndex < (NumChallengesTotal - 1);
	}

	public int CurrentChallengeIndex
	{
		get { return m_currentChallengeIndex; }
	}

	/// <summary>
	/// Restores the last played index and clamps it to what progress allows.
	/// </summary>
	public void Init()
	{
        InitItem();
 		m_currentChallengeIndex = GameSave.GetChallengeGroupLastPlayed(name);
		ClampSelectedChallenge();
	}

	public bool IsPassed()
	{
		return GameSave.GetChallengeGroupProgression(name) >= NumChallenges;
	}
	
	/// <summary>
	/// Progression only moves when the current index is at or past the saved count: with 3 saved,
	/// index 3 stores 4, while replaying index 1 changes nothing. Returns true only when the new
	/// pass is the last main challenge, so bonus passes never do.
	/// </summary>
	public bool SetCurrentChallengePassed()
	{
        int numCompleted = GameSave.GetChallengeGroupProgression(name);
		if (m_currentChallengeIndex >= numCompleted)
		{
			GameSave.SetChallengeGroupProgression(name, m_currentChallengeIndex + 1);
			if (m_currentChallengeIndex == NumChallenges - 1)
				return true;
		}
		return false;
	}
	public bool IncrementChallenge()
	{
		if (HasNext())
		{
			m_currentChallengeIndex++;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Main indices map directly; higher ones subtract NumChallenges into the bonus array; past
	/// both it returns null.
	/// </summary>
	public Challenge GetCurrentChallenge()
	{
		if (m_currentChallengeIndex >= 0 && m_currentChallengeIndex < m_challenges.Length)
		{
			return m_challenges[m_currentChallengeIndex];
		}
		if (m_bonusChallenges.InRange(m_currentChallengeIndex - NumChallenges))
		{
			return m_bonusChallenges[m_currentChallengeIndex - NumChallenges];
		}
		
		return null;
	}

	/// <summary>
	/// Searches main challenges only and returns -1 when absent, bonus challenges included.
	/// </summary>
	public int FindChallengeIndex(Challenge chal)
	{
		int i = 0;
		foreach(Challenge c in m_challenges)
		{
			if (chal == c)
				return i;
			i++;
		}
		return -1;
	}
	
	internal bool IsChallengeBeaten(int buttonNum)
	{
		int numCompleted = GameSave.GetChallengeGroupProgression(name);
		return buttonNum < numCompleted;
	}
	
	internal bool IsChallengeBeatenBonus(int buttonNum)
	{
		int numCompleted = GameSave.GetChallengeGroupProgression(name);
		
		return (buttonNum + NumChallenges) < numCompleted;
	}

	/// <summary>
	/// The current target is the first unbeaten button, where progression equals its index; bonus
	/// buttons are offset by NumChallenges.
	/// </summary>
	internal bool IsChallengeCurrentTarget(int buttonNum, bool bonus)
	{
		int mustBeat = GameSave.GetChallengeGroupProgression(name);
		if (!bonus) // where is the first level button not locked?
			return buttonNum == mustBeat;
		return (buttonNum + NumChallenges == mustBeat);
	}

    internal bool UISetCurrentChallenge(int buttonNum)
    {
		if (m_challenges.InRange(buttonNum))
		{
			m_currentChallengeIndex = buttonNum;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Matches the objects' names, main before bonus, and falls back to index 0 when nothing
	/// matches.
	/// </summary>
	internal void UISetCurrentChallenge(string name)
	{
		for (int i = 0; i < m_challenges.Length; ++i)
		{
			if (m_challenges[i].name == name)
			{
				m_currentChallengeIndex = i;
				return;
			}
		}
		for (int i = 0; i < m_bonusChallenges.Length; ++i)
		{
			if (m_bonusChallenges[i].name == name)
			{
				m_currentChallengeIndex = i + NumChallenges;
				return;
			}
		}
		m_currentChallengeIndex = 0;
	}

    internal bool UISetCurrentChallengeBonus(int buttonNum)
    {
		if (m_bonusChallenges.InRange(buttonNum))
		{
			m_currentChallengeIndex = buttonNum + NumChallenges;
			return true;
		}
		return false;
    }

    internal bool UIIsSelectedChallenge(int buttonNum, bool bonus)
	{
		if (bonus)
			buttonNum+=NumChallenges;
		return buttonNum == m_currentChallengeIndex;
	}

	/// <summary>
	/// Checks only the upper bound of the shared index.
	/// </summary>
	internal bool HasValidCurrentChallenge()
	{
		return m_currentChallengeIndex < NumChallenges + NumChallengesBonus;
	}

	internal StarRating GetStarRating(int buttonNum, bool bonus)
	{
		if (bonus)
		{
			return m_bonusChallenges[buttonNum].GetSavedStarRating();
		}
		return m_challenges[buttonNum].GetSavedStarRating();
	}

	internal void OnChallengeAttempted()
	{
		GameSave.SetChallengeGroupLastPlayed(name, m_currentChallengeIndex);
	}

	internal Challenge FindChallengeById(string id)
	{
		for (int i = 0; i < m_challenges.Length; ++i)
		{
			if (m_challenges[i].Id == id)
				return m_challenges[i];
		}

		for (int i = 0; i < m_bonusChallenges.Length; ++i)
		{
			if (m_bonusChallenges[i].Id == id)
				return m_bonusChallenges[i];
		}
		return null;
	}

	/// <summary>
	/// Covers every challenge, beaten or not.
	/// </summary>
	internal StarRating GetMinStarRating()
	{
		StarRating minimum = StarRating.THREE_STAR;
		
		for (int i = 0; i < NumChallenges; ++i)
		{
			StarRating star = GetStarRating(i, false);
			if (star < minimum)
			{
				minimum = star;
			}
		}

		for (int i = 0; i < NumChallengesBonus; ++i)
		{
			StarRating star = GetStarRating(i, true);
			if (star < minimum)
			{
				minimum = star;
			}
		}

		return minimum;
	}

	/// <summary>
	/// Each main and bonus challenge counts as (int)THREE_STAR stars.
	/// </summary>
	internal int GetStarsTotal()
	{
		return NumChallengesTotal * (int)StarRating.THREE_STAR;
	}

	/// <summary>
	/// Main challenges count only up to the saved progression. Bonus stars count only once every
	/// main challenge is passed.
	/// </summary>
	internal int GetStarsEarned()
	{
		int earned = 0;
		for (int i = 0; (i < NumChallenges) && (i < NumCompleted); ++i)
		{
			earned += (int)m_challenges[i].GetSavedStarRating();
		}
		
		if ( IsPassed() ) 
		{
			for (int i = 0; i < NumChallengesBonus; ++i)
			{
				earned += (int)m_bonusChallenges[i].GetSavedStarRating();
			}
		}
		return earned;
	}

	/// <summary>
	/// Limits the index to the saved progression, so at most the first unbeaten challenge, then to
	/// the total count.
	/// </summary>
	internal void ClampSelectedChallenge()
	{
		m_currentChallengeIndex = m_currentChallengeIndex.Clamp(0, NumCompleted);
		m_currentChallengeIndex = m_currentChallengeIndex.Clamp(0, NumChallengesTotal);
	}

	/// <summary>
	/// Only lowers lowest. Main challenges are checked up to the saved progression and return early
	/// on NO_STARS; bonus challenges are all checked.
	/// </summary>
	internal void GetLowestStarRating(ref StarRating lowest)
	{
		for (int i = 0; (i < NumChallenges) && (i < NumCompleted); ++i)
		{
			StarRating s = m_challenges[i].GetSavedStarRating();
			if (s < lowest)
			{
				lowest = s;
				if (lowest == StarRating.NO_STARS)
                    return;
			}
		}

		for (int i = 0; i < NumChallengesBonus; ++i)
		{
			StarRating s = m_bonusChallenges[i].GetSavedStarRating();;
			if (s < lowest)
			{
				lowest = s;
				if (lowest == StarRating.NO_STARS)
					break;
			}
		}
	}
}
