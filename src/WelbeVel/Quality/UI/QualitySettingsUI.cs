/*
 * Binds two sliders to QualityManager. It pushes the current values into the sliders on enable,
 * forwards changes while enabled with a click sound, and saves the settings on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Audio;
using WelbeVel.Quality;

namespace WelbeVel.Quality.UI
{
	public class QualitySettingsUI : MonoBehaviour
	{
		public Slider AntiAliasingSilder;
		public Slider TextureQuality;
		public AudioClip ButtonSound;

		protected virtual void OnEnable()
		{
			if (AntiAliasingSilder != null)
			{
				AntiAliasingSilder.value = QualityManager.AntiAliasing;
				AntiAliasingSilder.onValueChanged.AddListener(OnAntiAliasingSilderChanged);
			}

			if (TextureQuality != null)
			{
                // The texture slider is inverted against masterTextureLimit. With a maxValue of 3,
                // limit 0 (full resolution) shows as 3, and limit 3 shows as 0. The value is set
                // before the listener is added, so this initial assignment does not trigger a save
                // path.
                TextureQuality.value = Mathf.Abs(Mathf.RoundToInt(QualityManager.TextureQuality) - Mathf.RoundToInt(TextureQuality.maxValue));
				TextureQuality.onValueChanged.AddListener(OnTextureQualityChanged);
			}
		}

		protected virtual void OnDisable()
		{
			if (AntiAliasingSilder != null)
			{
				AntiAliasingSilder.onValueChanged.RemoveListener(OnAntiAliasingSilderChanged);
			}

			if (TextureQuality != null)
			{
				TextureQuality.onValueChanged.RemoveListener(OnTextureQualityChanged);
			}

			// The settings are saved only when the panel closes; individual slider changes are
			// applied but not persisted.
			QualityManager.Save();
		}

		protected void OnAntiAliasingSilderChanged(float value)
		{
			QualityManager.AntiAliasing = Mathf.RoundToInt(value);

			AudioManager.Instance.PlayOneShot(ButtonSound, 1f, SoundType.UI, 1f);
		}

		protected void OnTextureQualityChanged(float value)
		{
			// This is the same inversion as in OnEnable. Slider value 3 with a maxValue of 3 gives
			// limit 0.
			QualityManager.TextureQuality = Mathf.Abs(Mathf.RoundToInt(value) - Mathf.RoundToInt(TextureQuality.maxValue));

			AudioManager.Instance.PlayOneShot(ButtonSound, 1f, SoundType.UI, 1f);
		}
	}
}
