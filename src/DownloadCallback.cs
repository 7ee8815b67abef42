// Called by DownloadManagerScript when a download attempt ends: success means the file is now in the temporary cache.
public delegate void DownloadCallback(string file, bool success);
