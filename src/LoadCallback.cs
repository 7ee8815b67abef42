// Called by BackgroundLoadManagerScript when a cached file has been read (or failed to be).
public delegate void LoadCallback(string file, bool success);
