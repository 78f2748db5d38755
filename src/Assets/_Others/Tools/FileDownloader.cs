using System;
using System.Collections;
using UnityEngine;

namespace Assets._Others.Tools
{
	/// <summary>How often a downloaded file changes on the data server.</summary>
	public enum CacheType
	{
		DailyChange
	}

	/// <summary>Downloads files through WWW and hands each finished download to its callback.</summary>
	public class FileDownloader : PersistentSingleton<FileDownloader>
	{
		public void DownloadFile(string url, Action<string, WWW> onDownloaded, int cacheType)
		{
			StartCoroutine(Download(url, onDownloaded));
		}

		private IEnumerator Download(string url, Action<string, WWW> onDownloaded)
		{
			var www = new WWW(url);
			// Handed on a frame later at the soonest, so a download retried at once never recurses.
			do
			{
				yield return null;
			}
			while (!www.isDone);
			onDownloaded(url, www);
		}
	}
}
