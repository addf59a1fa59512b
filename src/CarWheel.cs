using UnityEngine;

/// <summary>
/// A wheel that leaves a skid track while the car is going, in the car's skid colour, and hands
/// each stretch to the map's skid drawing.
/// </summary>
public class CarWheel : MonoBehaviour
{
	private Car m_car;
	private Vector2 m_lastPos;
	private bool m_trackBroken = true;

	/// <summary>
	/// Called again when the quality setting changes, which starts a fresh track.
	/// </summary>
	public void Init(Car car)
	{
		m_car = car;
		ClearTracks();
	}

	public void ClearTracks()
	{
		m_trackBroken = true;
	}

	/// <summary>
	/// The next point starts a new stretch, so a teleport draws no line.
	/// </summary>
	public void TerminateTracks()
	{
		m_trackBroken = true;
	}

	void FixedUpdate()
	{
		if (m_car == null || !m_car.IsCarGoing())
		{
			m_trackBroken = true;
			return;
		}

		Vector2 pos = transform.position;
		if (!m_trackBroken)
		{
			DriftGame.Instance.Map.AddSkids(m_lastPos, pos, m_car.GetSkidColor());
		}
		m_lastPos = pos;
		m_trackBroken = false;
	}
}
