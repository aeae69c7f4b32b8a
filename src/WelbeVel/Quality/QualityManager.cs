/*
 * Singleton that holds the anti-aliasing and texture-quality choices, applies them to Unity's
 * QualitySettings and persists them as XML in PlayerPrefs. The static properties load the data
 * lazily on first access, and Load re-applies the stored values.
 */
using System;
using UnityEngine;
using WelbeVel.Serialize;

namespace WelbeVel.Quality
{
	public class QualityManager : Singleton<QualityManager>
	{
		[Serializable]
		public class QualityData
		{
			public int AntiAliasing;
			public int TextureQuality;
		}

		protected QualityData qualityData;

		public static int AntiAliasing
		{
			get
			{
				Instance.LoadIfNotLoaded();
				return Instance.qualityData.AntiAliasing;
			}
			set
			{
				Instance.LoadIfNotLoaded();
				Instance.qualityData.AntiAliasing = value;
				// Levels map to sample counts: 0 gives 0, 1 gives 2, 2 gives 4, and any other
				// value is squared.
				var ant = value == 1 ? 2 : value * value;
				QualitySettings.antiAliasing = ant;
			}
		}

		public static int TextureQuality
		{
			get
			{
				Instance.LoadIfNotLoaded();
				return Instance.qualityData.TextureQuality;
			}
			set
			{
				Instance.LoadIfNotLoaded();
				Instance.qualityData.TextureQuality = value;
				QualitySettings.masterTextureLimit = value;
			}
		}

		void Start()
		{
			Load();
		}

		public static void Save()
		{
			// Nothing is written until the data has been loaded at least once.
			if (Instance.qualityData != null)
			{
				PlayerPrefs.SetString("QualityData", SerializeToString.XmlSerializeToString(Instance.qualityData));
				PlayerPrefs.Save();
			}
		}

		public static void Load()
		{
			// This must assign qualityData before setting AntiAliasing below. That setter calls
			// LoadIfNotLoaded, which would otherwise call Load again.
			Instance.qualityData = SerializeToString.XmlDeserializeFromString<QualityData>(PlayerPrefs.GetString("QualityData", string.Empty)) ?? new QualityData();
			AntiAliasing = Instance.qualityData.AntiAliasing;
			QualitySettings.masterTextureLimit = Instance.qualityData.TextureQuality;
		}

		protected void LoadIfNotLoaded()
		{
			if (qualityData == null)
			{
				Load();
			}
		}
	}
}
