using UnityEngine;

/// <summary>
/// A checkpoint placed as a child of its Challenge. Equal sequence values form a group hit in any
/// order, and sequence 0 is only the start position. A negative sequence marks a checkpoint
/// prespawned outside the sequence, such as a hazard or a special unlock.
/// </summary>
public class ChallengeCheckPoint : MonoBehaviour
{
	public int m_sequence;
	/// <summary>
	/// Null uses the mode's default template.
	/// </summary>
	public DriftTargetTemplate m_template;
	public string m_specialUnlock;

	public bool IsPrespawn()
	{
		return m_sequence < 0;
	}
}
