// Stand-in for SA_Singleton<T>, the MonoBehaviour singleton base of Stan's Assets plugins.
using UnityEngine;

/// <summary>
/// The single component of type T, created on first use on a new game object named after T that
/// survives scene loads.
/// </summary>
public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;

    public static T instance
    {
        get
        {
            // Unity's null test, so a destroyed instance is replaced by a new one.
            if (m_instance == null)
            {
                GameObject holder = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(holder);
                m_instance = holder.AddComponent<T>();
            }
            return m_instance;
        }
    }
}
