using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game camera: it frames all its targets, widening the view from the smallest to the largest
/// size so they fit with the margin, and always keeps its primary targets in view, with the nudge
/// offset on top. A moving target is led by its velocity times its anticipation. Targets whose
/// object has been despawned or destroyed are dropped.
/// </summary>
public class CameraController : MonoBehaviour
{
	[SerializeField] private float m_followSpeed = 4f;
	[SerializeField] private float m_leadTime = 0.25f;
	[SerializeField] private float m_settleDistance = 0.25f;
	[SerializeField] private float m_minSize = 5f;
	[SerializeField] private float m_maxSize = 5f;
	[SerializeField] private float m_margin = 1.5f;

	private List<CameraTarget> m_targets = new List<CameraTarget>();
	private CameraNudge m_nudge = new CameraNudge();
	/// <summary>
	/// Where the camera looks, before the offsets.
	/// </summary>
	private Vector2 m_focus;
	/// <summary>
	/// The box round where the primary targets are, empty (min above max) when there are none.
	/// </summary>
	private Vector2 m_primaryMin;
	private Vector2 m_primaryMax;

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
		float size;
		Vector2 focus = GetDesiredView(out size);
		return (focus - m_focus).magnitude <= m_settleDistance && Mathf.Abs(size - camera.orthographicSize) <= m_settleDistance;
	}

	void LateUpdate()
	{
		float size;
		Vector2 focus = GetDesiredView(out size);
		float step = (m_followSpeed * Time.deltaTime).ClampToCeiling(1f);
		camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, size, step);
		m_focus = KeepInView(Vector2.Lerp(m_focus, focus, step), camera.orthographicSize);
		m_nudge.UpdateNudge();
		Vector2 pos = m_focus + m_nudge.Offset;
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}

	/// <summary>
	/// The focus and size that frame every target, led and where it is, with the margin. Past the
	/// largest size the focus moves only as far as keeps the primary targets in view.
	/// </summary>
	private Vector2 GetDesiredView(out float size)
	{
		Vector2 min = Vector2.one * float.MaxValue;
		Vector2 max = -min;
		m_primaryMin = min;
		m_primaryMax = max;
		for (int i = m_targets.Count - 1; i >= 0; --i)
		{
			CameraTarget target = m_targets[i];
			if (target.m_targetObject == null || !target.m_targetObject.activeInHierarchy)
			{
				m_targets.RemoveAt(i);
				continue;
			}

			Vector2 pos = target.m_targetObject.transform.position;
			Vector2 led = pos;
			Rigidbody2D body = target.m_targetObject.GetComponent<Rigidbody2D>();
			if (target.m_isMoving && body != null)
			{
				led += body.velocity * m_leadTime * target.m_anticipation;
			}

			min = Vector2.Min(min, Vector2.Min(pos, led));
			max = Vector2.Max(max, Vector2.Max(pos, led));
			if (target.m_isPrimaryTarget)
			{
				m_primaryMin = Vector2.Min(m_primaryMin, pos);
				m_primaryMax = Vector2.Max(m_primaryMax, pos);
			}
		}

		if (min.x > max.x)
		{
			size = camera.orthographicSize;
			return m_focus;
		}
		Vector2 half = (max - min) * 0.5f;
		size = (Mathf.Max(half.x / camera.aspect, half.y) + m_margin).Clamp(m_minSize, m_maxSize);
		return KeepInView((min + max) * 0.5f, size);
	}

	/// <summary>
	/// Moves the focus the least that puts the primary targets the margin inside a view of this size.
	/// </summary>
	private Vector2 KeepInView(Vector2 focus, float size)
	{
		float halfWidth = size * camera.aspect - m_margin;
		float halfHeight = size - m_margin;
		return new Vector2(focus.x.Clamp(m_primaryMax.x - halfWidth, m_primaryMin.x + halfWidth),
			focus.y.Clamp(m_primaryMax.y - halfHeight, m_primaryMin.y + halfHeight));
	}
}
