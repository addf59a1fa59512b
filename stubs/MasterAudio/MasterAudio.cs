// Stand-in for the Master Audio asset (Dark Tonic): the static sound-group API the scripts call.
// Nothing is played; MasterAudio keeps track of which groups are "playing" and of bus volumes.
// MasterAudio and SoundGroupAttribute are global because most scripts use them without a using.
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class MasterAudio : MonoBehaviour
{
    // Host-facing: every group asked to play, in order.
    public static List<string> PlayedLog = new List<string>();

    private static readonly List<SoundGroupVariation> m_playing = new List<SoundGroupVariation>();
    private static readonly List<SoundGroupVariation> m_variations = new List<SoundGroupVariation>();
    private static readonly Dictionary<string, GroupBus> m_buses = new Dictionary<string, GroupBus>();
    private static GameObject m_host;

    // Host-facing: the variations currently playing.
    public static IList<SoundGroupVariation> Playing
    {
        get
        {
            m_playing.RemoveAll(v => v == null);
            return m_playing.AsReadOnly();
        }
    }

    public static PlaySoundResult PlaySound(string soundGroup)
    {
        if (string.IsNullOrEmpty(soundGroup))
        {
            return null;
        }

        PlayedLog.Add(soundGroup);

        // Reuse an idle variation of the same group, as the asset's fixed per-group pool does.
        m_variations.RemoveAll(v => v == null);
        SoundGroupVariation variation = m_variations.Find(v => !v.IsPlaying && v.SoundGroupName == soundGroup);
        if (variation == null)
        {
            GameObject host = GetHost();
            variation = host.AddComponent<SoundGroupVariation>();
            variation.Init(soundGroup, host.AddComponent<AudioSource>());
            m_variations.Add(variation);
        }

        variation.Begin();
        m_playing.Add(variation);
        return new PlaySoundResult { SoundPlayed = true, ActingVariation = variation };
    }

    public static void StopAllOfSound(string soundGroup)
    {
        foreach (SoundGroupVariation variation in new List<SoundGroupVariation>(m_playing))
        {
            if (variation != null && variation.SoundGroupName == soundGroup)
            {
                variation.Stop();
            }
        }
    }

    public static GroupBus GrabBusByName(string busName)
    {
        if (string.IsNullOrEmpty(busName))
        {
            return null;
        }

        GroupBus bus;
        if (!m_buses.TryGetValue(busName, out bus))
        {
            bus = new GroupBus { busName = busName, volume = 1f };
            m_buses.Add(busName, bus);
        }
        return bus;
    }

    public static void SetBusVolumeByName(string busName, float volume)
    {
        GroupBus bus = GrabBusByName(busName);
        if (bus != null)
        {
            bus.volume = volume;
        }
    }

    internal static void OnVariationStopped(SoundGroupVariation variation)
    {
        m_playing.Remove(variation);
    }

    private static GameObject GetHost()
    {
        if (m_host == null)
        {
            m_host = new GameObject("MasterAudio");
            DontDestroyOnLoad(m_host);
        }
        return m_host;
    }
}

// Marks a string field as holding a sound group name (only an Inspector drop-down in the asset).
[System.AttributeUsage(System.AttributeTargets.Field)]
public class SoundGroupAttribute : PropertyAttribute
{
}
