// Stand-in for the Heyzap ad service: a plain stand-in, no ads are fetched from anywhere and nothing is
// shown. A fetch makes an ad available after AdStandIn.hostFetchSeconds; a shown ad raises "show" at once
// and its result and "hide" after AdStandIn.hostAdSeconds; Heyzap fetches its next ad itself after one hides.
// This file also holds the small clock and ad slot that the three ad stand-ins (Heyzap, AppLovin, MediaBrix)
// share: a hidden object whose Update, in unscaled time, delivers the services' answers later.
using System;
using System.Collections.Generic;
using UnityEngine;

// Host side: the ad services' timing. Answers arrive in later frames, in unscaled time.
public static class AdStandIn
{
	public static float hostFetchSeconds = 0.5f; // how long a fetch takes
	public static float hostAdSeconds = 2f;      // how long a full-screen ad stays up (half when closed early)

	internal static readonly List<AdStandInSlot> slots = new List<AdStandInSlot>();
	static readonly List<KeyValuePair<float, Action>> pending = new List<KeyValuePair<float, Action>>();
	static AdStandInRunner runner;
	static float now;

	// A new host world (Host.Reset) forgets every ad, pending answer, listener and host switch of the three services.
	static AdStandIn()
	{
		Host.onReset += () =>
		{
			pending.Clear();
			hostFetchSeconds = 0.5f;
			hostAdSeconds = 2f;
			foreach (AdStandInSlot s in slots) s.Clear();
			Heyzap.HeyzapAds.Clear();
			AppLovin.Clear();
			MediabrixPlugin.Clear();
		};
	}

	// Makes sure the hidden runner lives in the current host world.
	internal static void Touch()
	{
		if (runner != null) return;
		GameObject go = new GameObject("AdServicesStandIn");
		UnityEngine.Object.DontDestroyOnLoad(go);
		runner = go.AddComponent<AdStandInRunner>();
	}

	internal static void After(float seconds, Action action)
	{
		Touch();
		pending.Add(new KeyValuePair<float, Action>(now + seconds, action));
	}

	internal static void Tick(float delta)
	{
		now += delta;
		for (int guard = 0; guard < 100; guard++)
		{
			int next = -1;
			for (int i = 0; i < pending.Count; i++)
			{
				if (pending[i].Key <= now && (next < 0 || pending[i].Key < pending[next].Key)) next = i;
			}
			if (next < 0) return;
			Action a = pending[next].Value;
			pending.RemoveAt(next);
			a();
		}
	}
}

public class AdStandInRunner : MonoBehaviour
{
	void Update() { AdStandIn.Tick(Time.unscaledDeltaTime); }
}

// One kind of full-screen ad of one service: its state, what happened to it, and the host's switches.
public class AdStandInSlot
{
	public bool fetchFails;   // host: fetches end without an ad
	public bool closeEarly;   // host: the player closes shown ads before the end
	public bool available;
	public bool fetching;
	public bool showing;
	public int fetchCount;    // fetch requests received (one runs at a time)
	public int showCount;

	public AdStandInSlot() { AdStandIn.slots.Add(this); }

	internal void Clear()
	{
		fetchFails = closeEarly = available = fetching = showing = false;
		fetchCount = showCount = 0;
	}

	// One fetch at a time; done(ok) when it ends. An ad already loaded answers at once.
	internal void Fetch(Action<bool> done)
	{
		AdStandIn.Touch();
		fetchCount++;
		if (fetching) return;
		if (available) { AdStandIn.After(0f, () => done(true)); return; }
		fetching = true;
		AdStandIn.After(AdStandIn.hostFetchSeconds, () =>
		{
			fetching = false;
			available = !fetchFails;
			done(available);
		});
	}

	// Shows the loaded ad: shown() now, closed(early) when it ends. False when there is none.
	internal bool Show(Action shown, Action<bool> closed)
	{
		AdStandIn.Touch();
		if (!available || showing) return false;
		available = false;
		showing = true;
		showCount++;
		bool early = closeEarly;
		shown();
		AdStandIn.After(early ? AdStandIn.hostAdSeconds * 0.5f : AdStandIn.hostAdSeconds, () =>
		{
			showing = false;
			closed(early);
		});
		return true;
	}
}

namespace Heyzap
{
	public static class HeyzapAds
	{
		public static bool hostStarted { get; private set; }

		internal static void Clear()
		{
			hostStarted = false;
			HZInterstitialAd.SetDisplayListener(null);
			HZIncentivizedAd.SetDisplayListener(null);
			HZBannerAd.SetDisplayListener(null);
			HZBannerAd.hostFails = HZBannerAd.hostLoaded = HZBannerAd.hostShowing = HZBannerAd.loading = false;
		}

		// Starting fetches the first interstitial, as the service does by itself.
		public static void Start(string publisherId, int options)
		{
			AdStandIn.Touch();
			hostStarted = true;
			HZInterstitialAd.AutoFetch();
		}

		public static void HideDebugLogs() { }

		public static void HideThirdPartyDebugLogs() { }
	}

	public class HZBannerShowOptions
	{
		public string Position = "bottom";
	}

	public static class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		public static readonly AdStandInSlot host = new AdStandInSlot();
		static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener l) { listener = l; }

		public static bool IsAvailable() { AdStandIn.Touch(); return host.available; }

		internal static void AutoFetch()
		{
			if (HeyzapAds.hostStarted) host.Fetch(ok => Tell(ok ? "available" : "fetch_failed"));
		}

		public static void Show()
		{
			bool shown = host.Show(() => { Tell("show"); Tell("audio_starting"); }, early =>
			{
				Tell("audio_finished");
				Tell("hide");
				AutoFetch();
			});
			if (!shown) Tell("failed");
		}

		static void Tell(string state) { if (listener != null) listener(state, "default"); }
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		public static readonly AdStandInSlot host = new AdStandInSlot();
		static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener l) { listener = l; }

		public static bool IsAvailable() { AdStandIn.Touch(); return host.available; }

		public static void Fetch() { host.Fetch(ok => Tell(ok ? "available" : "fetch_failed")); }

		// Complete unless closed early; the next ad is fetched after "hide".
		public static void Show()
		{
			bool shown = host.Show(() => { Tell("show"); Tell("audio_starting"); }, early =>
			{
				Tell(early ? "incentivized_result_incomplete" : "incentivized_result_complete");
				Tell("audio_finished");
				Tell("hide");
				Fetch();
			});
			if (!shown) Tell("failed");
		}

		static void Tell(string state) { if (listener != null) listener(state, "default"); }
	}

	public static class HZBannerAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		public static bool hostFails;                    // host: banners fail to load ("error")
		public static bool hostLoaded { get; internal set; }
		public static bool hostShowing { get; internal set; }
		static AdDisplayListener listener;
		internal static bool loading;

		public static void SetDisplayListener(AdDisplayListener l) { listener = l; }

		// Loads a banner first when none is loaded, then shows it.
		public static void ShowWithOptions(HZBannerShowOptions options)
		{
			hostShowing = true;
			if (hostLoaded || loading) return;
			loading = true;
			AdStandIn.After(AdStandIn.hostFetchSeconds, () =>
			{
				loading = false;
				hostLoaded = !hostFails;
				if (!hostLoaded) hostShowing = false;
				Tell(hostLoaded ? "loaded" : "error");
			});
		}

		public static void Hide() { hostShowing = false; }

		public static void Destroy() { hostShowing = hostLoaded = false; }

		static void Tell(string state) { if (listener != null) listener(state, "default"); }
	}
}
