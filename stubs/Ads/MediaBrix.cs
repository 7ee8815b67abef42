// Stand-in for the MediaBrix (Receptiv) ad service: a plain stand-in, no ads are fetched from anywhere and
// nothing is shown. Initialize answers OnStarted on the next frame; Load answers OnAdReady (or
// OnAdUnavailable when host.fetchFails) after AdStandIn.hostFetchSeconds; Show answers OnAdShown at once,
// OnAdRewardConfirmation at three quarters of AdStandIn.hostAdSeconds (not when host.closeEarly) and
// OnAdClosed at its end.
using UnityEngine;

// What the service tells its listener.
public interface MediaBrixAdEvents
{
	void OnStarted(string status);
	void OnAdReady(string target);
	void OnAdUnavailable(string target);
	void OnAdShown(string target);
	void OnAdRewardConfirmation(string target);
	void OnAdClosed(string target);
}

public class MediabrixPlugin : MonoBehaviour
{
	public static readonly AdStandInSlot host = new AdStandInSlot();
	public static bool hostStarted { get; private set; }
	public static string hostServerID { get; private set; }
	public static string hostAppID { get; private set; }
	static MediaBrixAdEvents listener;
	static string readyZone;

	internal static void Clear()
	{
		readyZone = null;
		hostStarted = false;
		hostServerID = hostAppID = null;
		listener = null;
	}

	public static void SetVerbose(bool verbose) { }

	public static void Pause() { AdStandIn.Touch(); }

	public static void Resume() { AdStandIn.Touch(); }

	public static void Initialize(string serverID, string appID, MediaBrixAdEvents adListener)
	{
		AdStandIn.Touch();
		hostServerID = serverID;
		hostAppID = appID;
		listener = adListener;
		AdStandIn.After(0f, () =>
		{
			hostStarted = true;
			listener.OnStarted("started");
		});
	}

	// One zone's ad is held at a time.
	public static void Load(string zone)
	{
		if (!hostStarted || listener == null) return;
		if (host.available && readyZone != zone) host.available = false;
		readyZone = zone;
		host.Fetch(ok =>
		{
			if (ok) listener.OnAdReady(zone);
			else listener.OnAdUnavailable(zone);
		});
	}

	public static void Show(string zone)
	{
		if (listener == null) return;
		// The reward is confirmed when the video ends, while its end card is still up.
		bool early = host.closeEarly;
		if (readyZone != zone || !host.Show(() =>
		{
			listener.OnAdShown(zone);
			if (!early) AdStandIn.After(AdStandIn.hostAdSeconds * 0.75f, () => listener.OnAdRewardConfirmation(zone));
		}, e => listener.OnAdClosed(zone)))
		{
			listener.OnAdUnavailable(zone);
		}
	}
}
