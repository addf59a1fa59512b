/*
 * Keeps a running total for one grind type and reports an unlock once that total reaches the
 * required amount. Init loads the total from GameSave and derives the locked flag, Save writes the
 * total back, and SetUnlocked swaps the total for UNLOCKED_INDICATOR, which a later Init reads as
 * unlocked.
 */
using System;
using System.Text;
using UnityEngine;

/* This is unlocked when you grind out a particular distance 
 * or collect a certain number of checkpoints */

[Serializable]
public class UnlockConditionGrindey : UnlockConditionBase
{
	public enum GrindType
	{
		DISTANCE,
		CHECKPOINTS,
		DAILY_EVENT,
		SECRET_CHECKPOINT,
		WILD_CHECKPOINT
	}

	[SerializeField]
	private GrindType m_grindType;
	[NonSerialized]
	private float m_amount;	// This will be set from the save, not serialized
	[SerializeField]
	private float m_amountRequired = 10;

	private StringBuilder m_instructionBuilder = new StringBuilder(128);

	protected override bool RequiresSave()
	{
		return false;
	}

	internal bool ReportGrind(UnlockConditionGrindey.GrindType grindType, float amount)
	{
		if (m_locked)
		{
			if (grindType == m_grindType)
			{
				// Reports only add to the total and never reset it, so for a requirement of 10,
				// reports of 4 then 7 give 11 and return true.
				m_amount += amount;

				return m_amount >= m_amountRequired;
			}
		}

		return false;
	}

	protected override bool EvaluateInitialIsUnlocked()
	{
		// The stored marker from SetUnlocked counts as unlocked even when it is below the
		// requirement.
		return (m_amount == UNLOCKED_INDICATOR || m_amount >= m_amountRequired);
	}

	public override bool Init()
	{
		m_amount = GameSave.GetUnlocked(Id);
        m_locked = !EvaluateInitialIsUnlocked();

		// No more saving this one...
		return false;
	}

	public void Save()
	{
		GameSave.SetUnlocked(Id, m_amount);
	}

	internal override void SetUnlocked()
	{
		m_locked = false;
		m_amount = UNLOCKED_INDICATOR;
	}

	public override string Instructions
	{
		get
		{
			m_instructionBuilder.Clear();

			string instruction = DriftGame.Instance.StringTable.GetValue(m_instructions);

			if (!string.IsNullOrEmpty(instruction))
			{
				// Placeholder {0} gets the current total and {1} the requirement, both truncated,
				// so 7.9 shows as 7.
				m_instructionBuilder.AppendFormat(instruction, (int)m_amount, (int)m_amountRequired);

				return m_instructionBuilder.ToString();
			}

			return string.Empty;
		}
	}
}
