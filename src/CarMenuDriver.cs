using UnityEngine;

/// <summary>
/// Drives the car behind the menus: it turns left for m_turnTime, then coasts for m_coastTime,
/// round and round.
/// </summary>
public class CarMenuDriver : MonoBehaviour
{
	[SerializeField] private float m_turnTime = 1.0f;
	[SerializeField] private float m_coastTime = 0.5f;

	private bool m_active;
	private float m_timer;

	public void SetActive(bool active)
	{
		m_active = active;
		m_timer = 0f;
	}

	public bool IsActive()
	{
		return m_active;
	}

	public DriveStateType? GetDriveInput()
	{
		m_timer = (m_timer + Time.deltaTime) % (m_turnTime + m_coastTime);
		return m_timer < m_turnTime ? DriveStateType.LEFT : DriveStateType.COAST;
	}
}
