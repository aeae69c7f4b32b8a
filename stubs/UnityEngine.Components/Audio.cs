// Stand-in for the Unity engine's audio: sources keep their settings and play state, no sound is made (engine host, not rebuilt).
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
    }

    public sealed class AudioSource : Behaviour
    {
        private float m_PlayStarted = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Playing until Stop or until the clip has run its length (real time, at the pitch).
        public bool isPlaying
        {
            get
            {
                if (m_PlayStarted < 0f || clip == null) return false;
                return Time.unscaledTime - m_PlayStarted < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
            }
        }

        public void Play()
        {
            m_PlayStarted = Time.unscaledTime;
        }

        public void Stop()
        {
            m_PlayStarted = -1f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
