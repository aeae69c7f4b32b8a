using System.Collections;
using UnityEngine;

namespace WelbeVel.Audio
{
    /// <summary>
    /// Plays Clip each time the object is enabled and calls OnComplete once the clip's length has
    /// passed (at once without a clip).
    /// </summary>
    public class PlaySoundOnEnable : MonoBehaviour
    {
        public AudioClip Clip;
        public float Volume = 1f;

        protected virtual void OnEnable()
        {
            float length = 0;
            if (Clip != null)
            {
                Singleton<AudioManager>.Instance.PlayOneShot(Clip, Volume, SoundType.FX);
                length = Clip.length;
            }

            StartCoroutine(WaitForClip(length));
        }

        protected IEnumerator WaitForClip(float length)
        {
            yield return new WaitForSeconds(length);

            OnComplete();
        }

        protected virtual void OnComplete()
        {
        }
    }
}
