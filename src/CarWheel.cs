using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wheel that leaves a skid track while the car is going, in the car's skid colour and width,
/// and hands each stretch to the map's skid drawing. The oldest points go once the track is full.
/// </summary>
public class CarWheel : MonoBehaviour
{
	public struct TrackPoint
	{
		public Vector2 m_position;
		public Color32 m_colour;
		public float m_width;
	}

	[SerializeField] private float m_trackWidth = 0.2f;
	[SerializeField] private int m_maxTrackPoints = 512;

	private Car m_car;
	private List<TrackPoint> m_track = new List<TrackPoint>();
	private Vector2 m_lastPos;
	private bool m_trackBroken = true;

	public List<TrackPoint> Track
	{
		get { return m_track; }
	}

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
		m_track.Clear();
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
			TrackPoint point;
			point.m_position = pos;
			point.m_colour = m_car.GetSkidColor();
			point.m_width = m_trackWidth * m_car.GetSkidWidth();
			if (m_track.Count >= m_maxTrackPoints)
			{
				m_track.RemoveAt(0);
			}
			m_track.Add(point);
			DriftGame.Instance.Map.AddSkids(m_lastPos, pos, point.m_colour);
		}
		m_lastPos = pos;
		m_trackBroken = false;
	}
}
