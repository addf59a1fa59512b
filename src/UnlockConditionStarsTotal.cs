/*
 * Unlocks once the stars earned under the configured specifier reach a target count. ReportStar
 * reruns the same check used at start-up, but only while the condition is still locked.
 */
using System;
using System.Text;
using UnityEngine;

/* This is unlocked just from having stars. The user doesn't need to aim for a particular star pattern to get this. */

[Serializable]
public class UnlockConditionStarsTotal : UnlockConditionBase
{
	[SerializeField]
	private int m_numStars;
	[SerializeField]
	private DriftGame.StarsEarnedSpecifier m_starsEarnedSpecifier = DriftGame.StarsEarnedSpecifier.TOTAL;

	private StringBuilder m_instructionBuilder = new StringBuilder(128);

	internal bool ReportStar()
	{
		if (m_locked)
		{
			return EvaluateInitialIsUnlocked();
		}

		return false;
	}

	protected override bool EvaluateInitialIsUnlocked()
	{
		// A target of -1 is replaced on the first check with the total stars available for the
		// specifier, so every star of that kind is then needed. The new value is kept in the field
		// for later checks and for Instructions.
		if (m_numStars == -1)
		{
			m_numStars = DriftGame.Instance.GetStarsTotal(m_starsEarnedSpecifier);
		}

		int starsEarned = DriftGame.Instance.GetStarsEarned(m_starsEarnedSpecifier);

		if (starsEarned >= m_numStars)
		{
			return true;
		}

		return false;
	}

	public override string Instructions
	{
		get
		{
			m_instructionBuilder.Clear();

			string instruction = DriftGame.Instance.StringTable.GetValue(m_instructions);

			if (!string.IsNullOrEmpty(instruction))
			{
				// Placeholder {0} gets the stars earned so far and {1} the target.
				m_instructionBuilder.AppendFormat(instruction, DriftGame.Instance.GetStarsEarned(m_starsEarnedSpecifier), m_numStars);

				return m_instructionBuilder.ToString();
			}

			return string.Empty;
		}
	}
}
