// Stand-in for Unity's ParticleSystem and AudioSource: no particles and no sound, only the
// playing state (a ParticleSystem also brings its ParticleSystemRenderer, as in Unity).
namespace UnityEngine;

[RequireComponent(typeof(ParticleSystemRenderer))]
public sealed class ParticleSystem : Component
{
    [SerializeField] private bool m_loop = true;
    [SerializeField] private float m_duration = 5f;
    [SerializeField] private float m_startLifetime = 5f;
    [SerializeField] private bool m_enableEmission = true;
    [SerializeField] private bool m_playOnAwake = true;
    private bool m_playing;
    private double m_playStart;

    public bool loop { get => m_loop; set => m_loop = value; }
    public float duration { get => m_duration; set => m_duration = value; }
    public float startLifetime { get => m_startLifetime; set => m_startLifetime = value; }
    public bool enableEmission { get => m_enableEmission; set => m_enableEmission = value; }
    public bool playOnAwake { get => m_playOnAwake; set => m_playOnAwake = value; }

    // A non-looping system stops playing `duration` seconds after Play.
    public bool isPlaying
    {
        get { return m_playing && (m_loop || Engine.s_time - m_playStart < m_duration); }
    }

    public void Play()
    {
        Play(true);
    }

    public void Play(bool withChildren)
    {
        foreach (ParticleSystem system in Systems(withChildren))
        {
            system.m_playing = true;
            system.m_playStart = Engine.s_time;
        }
    }

    public void Stop()
    {
        Stop(true);
    }

    public void Stop(bool withChildren)
    {
        foreach (ParticleSystem system in Systems(withChildren))
        {
            system.m_playing = false;
        }
    }

    public bool IsAlive()
    {
        return IsAlive(true);
    }

    /// <summary>
    /// Only the playing state counts here, so startLifetime plays no part, unlike Unity, where a
    /// system stays alive while particles it emitted remain.
    /// </summary>
    public bool IsAlive(bool withChildren)
    {
        foreach (ParticleSystem system in Systems(withChildren))
        {
            if (system.isPlaying)
            {
                return true;
            }
        }
        return false;
    }

    private ParticleSystem[] Systems(bool withChildren)
    {
        return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }

    internal override void OnEngineEnable()
    {
        if (m_playOnAwake)
        {
            Play(false);
        }
    }

    internal override void OnEngineDisable()
    {
        m_playing = false;
    }
}

public sealed class AudioSource : Behaviour
{
    [SerializeField] private float m_pitch = 1f;
    [SerializeField] private float m_volume = 1f;
    private bool m_playing;

    public float pitch { get => m_pitch; set => m_pitch = value; }
    public float volume { get => m_volume; set => m_volume = value; }
    public bool isPlaying => m_playing;

    public void Play()
    {
        // Stays playing until Stop is called, unlike Unity, where a non-looping clip ends by
        // itself and isPlaying turns false.
        m_playing = true;
    }

    public void Stop()
    {
        m_playing = false;
    }
}
