using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game camera: it follows its primary targets, pulled halfway toward the other targets, with
/// shake and nudge offsets on top. A moving target is led by its velocity times its anticipation.
/// Targets whose object has been despawned or destroyed are dropped.
/// </summary>
public class CameraController : MonoBehaviour
{
	[SerializeField] private float m_followSpeed = 4f;
	[SerializeField] private float m_leadTime = 0.25f;
	[SerializeField] private float m_settleDistance = 0.25f;

	private List<CameraTarget> m_targets = new List<CameraTarget>();
	private CameraShake m_shake = new CameraShake();
	private CameraNudge m_nudge = new CameraNudge();
	/// <summary>
	/// Where the camera looks, before the offsets.
	/// </summary>
	private Vector2 m_focus;

	public CameraShake Shake
	{
		get { return m_shake; }
	}

	public CameraNudge Nudge
	{
		get { return m_nudge; }
	}

	void Awake()
	{
		m_focus = transform.position;
	}

	public void AddObject(GameObject go, bool isPrimaryTarget, bool isMoving, float anticipation = 1f)
	{
		CameraTarget target = new CameraTarget();
		target.m_targetObject = go;
		target.m_isPrimaryTarget = isPrimaryTarget;
		target.m_isMoving = isMoving;
		target.m_anticipation = anticipation;
		m_targets.Add(target);
	}

	public void RemoveObject(GameObject go)
	{
		for (int i = m_targets.Count - 1; i >= 0; --i)
		{
			if (m_targets[i].m_targetObject == go)
			{
				m_targets.RemoveAt(i);
			}
		}
	}

	public void Clear()
	{
		m_targets.Clear();
	}

	public bool IsSettled()
	{
		return (GetDesiredFocus() - m_focus).magnitude <= m_settleDistance;
	}

	void LateUpdate()
	{
		m_focus = Vector2.Lerp(m_focus, GetDesiredFocus(), (m_followSpeed * Time.deltaTime).ClampToCeiling(1f));
		m_shake.UpdateShake();
		m_nudge.UpdateNudge();
		Vector2 pos = m_focus + m_shake.Offset + m_nudge.Offset;
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}

	private Vector2 GetDesiredFocus()
	{
		Vector2 primary = Vector2.zero;
		Vector2 others = Vector2.zero;
		int numPrimary = 0;
		int numOthers = 0;
		for (int i = m_targets.Count - 1; i >= 0; --i)
		{
			CameraTarget target = m_targets[i];
			if (target.m_targetObject == null || !target.m_targetObject.activeInHierarchy)
			{
				m_targets.RemoveAt(i);
				continue;
			}

			Vector2 pos = target.m_targetObject.transform.position;
			Rigidbody2D body = target.m_targetObject.GetComponent<Rigidbody2D>();
			if (target.m_isMoving && body != null)
			{
				pos += body.velocity * m_leadTime * target.m_anticipation;
			}

			if (target.m_isPrimaryTarget)
			{
				primary += pos;
				numPrimary++;
			}
			else
			{
				others += pos;
				numOthers++;
			}
		}

		if (numPrimary == 0)
		{
			return numOthers == 0 ? m_focus : others / numOthers;
		}
		primary /= numPrimary;
		return numOthers == 0 ? primary : (primary + others / numOthers) * 0.5f;
	}
}
