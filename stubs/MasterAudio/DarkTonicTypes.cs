// Stand-in for the Master Audio asset (Dark Tonic): the types Car.cs reaches through
// `using DarkTonic.MasterAudio;` (play result, playing variation, bus).
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        public bool SoundPlayed;
        public SoundGroupVariation ActingVariation;
    }

    // One voice of a sound group; it carries its own AudioSource, which is never played.
    public class SoundGroupVariation : MonoBehaviour
    {
        private AudioSource m_audio;
        private string m_groupName;
        private bool m_isPlaying;

        public AudioSource VarAudio
        {
            get { return m_audio; }
        }

        public string SoundGroupName
        {
            get { return m_groupName; }
        }

        public bool IsPlaying
        {
            get { return m_isPlaying; }
        }

        public void Stop()
        {
            if (!m_isPlaying)
            {
                return;
            }
            m_isPlaying = false;
            global::MasterAudio.OnVariationStopped(this);
        }

        public void AdjustVolume(float volume)
        {
            m_audio.volume = volume;
        }

        internal void Init(string groupName, AudioSource audio)
        {
            m_groupName = groupName;
            m_audio = audio;
        }

        internal void Begin()
        {
            m_audio.volume = 1f;
            m_audio.pitch = 1f;
            m_isPlaying = true;
        }
    }

    public class GroupBus
    {
        public string busName;
        public float volume = 1f;
    }
}
