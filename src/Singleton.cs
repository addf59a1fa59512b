using UnityEngine;

/// <summary>
/// One instance of T: the first to wake, or else the first found in the scene. Awake calls Init, and
/// an Init that calls MakePerstent keeps the object across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance;

	/// <summary>
	/// Null while no instance exists, so a starter can check before creating one.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<T>();
			}
			return s_instance;
		}
	}

	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this as T;
		}
		Init();
	}

	protected virtual void Init()
	{
	}

	/// <summary>
	/// Keeps the instance across scene loads. A copy that a later scene brings removes itself, so
	/// the first stays the only one.
	/// </summary>
	protected void MakePerstent()
	{
		if (Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}
}
