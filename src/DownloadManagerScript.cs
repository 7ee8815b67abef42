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

	public bool debugOutput;

	private List<DownloadItem> downloadQueue = new List<DownloadItem>();
	private DownloadItem itemBeingDownloaded;

	public static DownloadManagerScript instance { get; private set; }

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(this);
			return;
		}
		instance = this;
	}

	void Update()
	{
		foreach (DownloadItem item in downloadQueue)
		{
			if (item.timeTillNextRetry > 0)
			{
				item.timeTillNextRetry -= Time.unscaledDeltaTime;
			}
		}

		if (itemBeingDownloaded == null)
		{
			DownloadItem next = downloadQueue.Find(item => item.timeTillNextRetry <= 0);
			if (next != null)
			{
				StartCoroutine(DownloadRoutine(next));
			}
		}
	}

	// Queues a file; a request for a file already queued joins its callback.
	public void Download(string file, DownloadCallback callback, bool bypassHTTPCache = false, float retryTime = 30.0f)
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

	public bool IsQueued(string file)
	{
		return downloadQueue.Exists(item => item.file == file);
	}

	private IEnumerator DownloadRoutine(DownloadItem item)
	{
		itemBeingDownloaded = item;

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
			try
			{
				Directory.CreateDirectory(Application.temporaryCachePath);
				File.WriteAllBytes(Path.Combine(Application.temporaryCachePath, item.file), www.bytes);
			}
			catch (IOException)
			{
				success = false;
			}
		}
		www.Dispose();

		if (Debug.isDebugBuild && debugOutput)
		{
			Debug.Log("DownloadManagerScript: " + (success ? "Downloaded: " : "Failed to download: ") + url);
		}

		// A failed item stays queued and is tried again once retryTime has passed.
		if (success)
		{
			downloadQueue.Remove(item);
		}
		else
		{
			item.timeTillNextRetry = item.retryTime;
		}
		itemBeingDownloaded = null;

		if (item.callback != null)
		{
			item.callback(item.file, success);
		}
	}
}
