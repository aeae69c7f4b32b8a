// Stand-in for the Unity engine's audio: sources keep their settings, no sound is made (engine host, not rebuilt).
namespace UnityEngine
{
    public enum AudioRolloffMode { Linear }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Always 0 here, since nothing sets it; Unity gives the clip's length in seconds.
        /// </summary>
        public float length { get; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>
        /// Does nothing here; in Unity it starts playing the clip.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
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
