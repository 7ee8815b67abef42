/*
 * Queue entry describing one file download and its retry timing.
 */
using UnityEngine;

public class DownloadItem
{
	public string file;
	public DownloadCallback callback;
	public bool bypassHTTPCache;
	public float retryTime;
	public float timeTillNextRetry;
}
