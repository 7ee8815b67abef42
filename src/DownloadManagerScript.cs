using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

// Persistent downloader: fetches queued files one at a time from the config server into
// Application.temporaryCachePath, and tries a failed file again after its retryTime.
public class DownloadManagerScript : MonoBehaviour
{
	// The config server's address (a folder URL ending in "/"). Runs and tests point it at this
	// machine: a file URL or a server on 127.0.0.1. Defaults to the sample Config folder next to
	// the program.
	public static string serverAddress = new System.Uri(System.AppContext.BaseDirectory + "Config/").AbsoluteUri;

	private List<DownloadItem> downloadQueue = new List<DownloadItem>();
	private bool downloading;

	public static DownloadManagerScript instance { get; private set; }

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		foreach (DownloadItem item in downloadQueue)
		{
			item.timeTillNextRetry -= Time.unscaledDeltaTime;
		}

		DownloadItem next = downloadQueue.Find(item => item.timeTillNextRetry <= 0);
		if (!downloading && next != null)
		{
			StartCoroutine(DownloadRoutine(next));
		}
	}

	// Queues a file; a request for a file already queued joins its callback.
	public void Download(string file, DownloadCallback callback, bool bypassHTTPCache, float retryTime)
	{
		DownloadItem existing = downloadQueue.Find(item => item.file == file);
		if (existing != null)
		{
			existing.callback += callback;
			return;
		}

		DownloadItem newItem = new DownloadItem();
		newItem.file = file;
		newItem.callback = callback;
		newItem.bypassHTTPCache = bypassHTTPCache;
		newItem.retryTime = retryTime;
		downloadQueue.Add(newItem);
	}

	private IEnumerator DownloadRoutine(DownloadItem item)
	{
		downloading = true;

		string url = serverAddress + item.file;
		// A changing query makes HTTP caches fetch the file afresh.
		if (item.bypassHTTPCache && url.StartsWith("http"))
		{
			url += "?t=" + System.DateTime.UtcNow.Ticks;
		}

		WWW www = new WWW(url);
		yield return www;

		bool success = string.IsNullOrEmpty(www.error);
		if (success)
		{
			Directory.CreateDirectory(Application.temporaryCachePath);
			File.WriteAllBytes(Path.Combine(Application.temporaryCachePath, item.file), www.bytes);
			downloadQueue.Remove(item);
		}
		else
		{
			// A failed item stays queued and is tried again once retryTime has passed.
			item.timeTillNextRetry = item.retryTime;
		}
		downloading = false;

		item.callback(item.file, success);
	}
}
