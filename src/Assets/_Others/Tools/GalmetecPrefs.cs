using UnityEngine;

namespace Assets._Others.Tools
{
	/// <summary>Where a setting is kept.</summary>
	public enum ContainerType
	{
		Prefs
	}

	/// <summary>The game's stored settings and cached files, kept in PlayerPrefs.</summary>
	public static class GalmetecPrefs
	{
		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static string GetString(string key)
		{
			return PlayerPrefs.GetString(key);
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static void SetInt(PrefsKeys key, int value, ContainerType container)
		{
			PlayerPrefs.SetInt(key.ToString(), value);
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}
	}
}
