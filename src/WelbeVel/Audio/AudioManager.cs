/*
 * Gives the UI and FX sound types each their own AudioSource on this object, made once in Ini and
 * routed to that type's mixer group. One-shots of one type therefore share a source and its mixer
 * routing.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace WelbeVel.Audio
{
    /// <summary>
    /// Plays one-shot clips through its own AudioSource per SoundType, routed to that type's mixer
    /// group.
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        public AudioMixerGroup UIGroup;
        public AudioMixerGroup FXGroup;

        protected AudioSource _uiSource;
        protected AudioSource _fxSource;

        /// <summary>
        /// Sources are routed only when Ini creates them, so UIGroup and FXGroup must be set before
        /// it runs. A group assigned later does not reach an existing source.
        /// </summary>
        protected override void Ini()
        {
            _uiSource = CreateSource(SoundType.UI);
            _fxSource = CreateSource(SoundType.FX);
        }

        public AudioMixerGroup GetAudioMixerGroup(SoundType soundType)
        {
            // Any type other than UI falls through to FXGroup.
            return soundType == SoundType.UI ? UIGroup : FXGroup;
        }

        public void PlayOneShot(AudioClip clip, float volume = 1f, SoundType soundType = SoundType.FX, float pitch = 1f)
        {
            if (clip == null)
            {
                return;
            }

            AudioSource source = soundType == SoundType.UI ? _uiSource : _fxSource;
            // Pitch is set on the shared source, so it also applies to clips of the same type
            // still playing from earlier calls.
            source.pitch = pitch;
            source.PlayOneShot(clip, volume);
        }

        protected AudioSource CreateSource(SoundType soundType)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.outputAudioMixerGroup = GetAudioMixerGroup(soundType);
            return source;
        }
    }
}
