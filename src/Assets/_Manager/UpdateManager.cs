using System;
using System.Collections;
using UnityEngine;

namespace Assets._Manager
{
	/// <summary>
	/// The updater of the boot scene: where the game's data files are served, and the boot's data
	/// load: the language files, handed to the GUI's language managers once they are loaded.
	/// </summary>
	public class UpdateManager : MonoBehaviour
	{
		// The data server: the setting GAME_DATA_URL, else the data shipped beside the program.
		public static string baseDataUrl = Environment.GetEnvironmentVariable("GAME_DATA_URL") ?? new Uri(AppContext.BaseDirectory + "Resources/").AbsoluteUri;

		public static string DataDir = "Data/";

		private IEnumerator Start()
		{
			LanguageManager.instance.LoadLanguage();
			while (!LanguageManager.IsFilesLoaded())
			{
				yield return null;
			}
			foreach (var languageManager in FindObjectsOfType<dfLanguageManager>())
			{
				languageManager.LoadLanguage(LanguageManager.instance.LanguageCode, LanguageManager.instance.CommonLocalizationText);
			}
			PersistentSingleton<InitDataManager>.instance.LoadLocalizationData();
		}
	}
}
