using UnityEngine;

/// <summary>
/// A checkpoint entity. Targets form a forward-linked chain and only a targetted one reacts: when
/// the player drives through it in play it reports the hit to the current mode, or reports its
/// special unlock, and despawns.
/// </summary>
public class DriftTarget : EntityTemplated<DriftTargetTemplate>
{
	private ChallengeCheckPoint m_checkpointInfo;
	private DriftTarget m_nextTarget;
	private bool m_targetted;
	private bool m_isFinal;

	public ChallengeCheckPoint CheckpointInfo
	{
		get { return m_checkpointInfo; }
	}

	public DriftTarget NextTarget
	{
		get { return m_nextTarget; }
	}

	/// <summary>
	/// Pooled targets are reused, so every spawn starts untargetted and unlinked.
	/// </summary>
	public override bool InitTemplate()
	{
		m_checkpointInfo = null;
		m_nextTarget = null;
		m_targetted = false;
		m_isFinal = false;
		return true;
	}

	public void SetCheckpointInfo(ChallengeCheckPoint info)
	{
		m_checkpointInfo = info;
	}

	/// <summary>
	/// Targetting a challenge checkpoint targets the rest of its group, the targets after it in the
	/// chain with the same sequence, so a group can be hit in any order.
	/// </summary>
	public void SetTargetted()
	{
		m_targetted = true;
		if (m_nextTarget != null && IsSameGroup(m_nextTarget))
		{
			m_nextTarget.SetTargetted();
		}
	}

	public void SetNextTarget(DriftTarget next)
	{
		m_nextTarget = next;
		if (m_targetted && IsSameGroup(next))
		{
			next.SetTargetted();
		}
	}

	private bool IsSameGroup(DriftTarget other)
	{
		return m_checkpointInfo != null && other.m_checkpointInfo != null
			&& other.m_checkpointInfo.m_sequence == m_checkpointInfo.m_sequence;
	}

	public void SetIsFinal()
	{
		m_isFinal = true;
	}

	public bool IsTimeExtendingOrFinal()
	{
		return m_isFinal || Template.m_timeExtension > 0f;
	}

	public Vector2 GetPosition()
	{
		return m_transform.position;
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (!m_targetted || !DriftGame.Instance.InPlay || col.gameObject != DriftGame.Instance.Player.gameObject)
			return;

		m_targetted = false;
		if (m_checkpointInfo != null && !string.IsNullOrEmpty(m_checkpointInfo.m_specialUnlock))
		{
			DriftGame.Instance.ItemManager.Unlocks.ReportUnlock(m_checkpointInfo.m_specialUnlock);
		}
		else
		{
			DriftGame.Instance.ModeControl.OnCheckpointTriggered(this);
		}
		Despawn();
	}
}
