// Stand-in for the AppLovin ad service: a plain stand-in, no ads are fetched from anywhere and nothing is
// shown. Its answers are event names sent with SendMessage("onAppLovinEventReceived", name) to the object
// named in SetUnityAdListener, at the times AdStandIn (in Heyzap.cs) sets. A rewarded video is validated as
// hostRewardEvent (REWARDAPPROVED unless a test sets REWARDREJECTED or REWARDTIMEOUT) when it starts;
// a video closed early (hostRewarded.closeEarly) sends USERCLOSEDEARLY before HIDDENREWARDED.
using System.Collections.Generic;
using UnityEngine;

public static class AppLovin
{
	public static readonly AdStandInSlot hostRewarded = new AdStandInSlot();
	public static readonly AdStandInSlot hostInterstitial = new AdStandInSlot();
	public static string hostRewardEvent = "REWARDAPPROVED";
	public static bool hostBannerShowing { get; private set; }
	public static readonly List<string> hostEvents = new List<string>(); // every event sent, in order
	static string listenerName;

	internal static void Clear()
	{
		hostRewardEvent = "REWARDAPPROVED";
		hostBannerShowing = false;
		listenerName = null;
		hostEvents.Clear();
	}

	public static void SetSdkKey(string key) { AdStandIn.Touch(); }

	public static void SetUnityAdListener(string gameObjectName) { AdStandIn.Touch(); listenerName = gameObjectName; }

	public static void InitializeSdk() { AdStandIn.Touch(); }

	static void Send(string ev)
	{
		hostEvents.Add(ev);
		GameObject listener = string.IsNullOrEmpty(listenerName) ? null : GameObject.Find(listenerName);
		if (listener != null) listener.SendMessage("onAppLovinEventReceived", ev);
	}

	public static void LoadRewardedInterstitial() { hostRewarded.Fetch(ok => Send(ok ? "LOADEDREWARDED" : "LOADREWARDEDFAILED")); }

	public static bool IsIncentInterstitialReady() { AdStandIn.Touch(); return hostRewarded.available; }

	public static void ShowRewardedInterstitial()
	{
		hostRewarded.Show(() =>
		{
			Send("DISPLAYEDREWARDED");
			Send("VIDEOBEGAN");
			Send(hostRewardEvent);
		}, early =>
		{
			Send("VIDEOSTOPPED");
			if (early) Send("USERCLOSEDEARLY");
			Send("HIDDENREWARDED");
		});
	}

	public static void PreloadInterstitial() { hostInterstitial.Fetch(ok => Send(ok ? "LOADEDINTER" : "LOADINTERFAILED")); }

	public static bool HasPreloadedInterstitial() { AdStandIn.Touch(); return hostInterstitial.available; }

	public static void ShowInterstitial()
	{
		hostInterstitial.Show(() => Send("DISPLAYEDINTER"), early => Send("HIDDENINTER"));
	}

	// Banner at a position in pixels (large negative values mean the bottom centre).
	public static void ShowAd(float x, float y) { AdStandIn.Touch(); hostBannerShowing = true; }

	public static void HideAd() { AdStandIn.Touch(); hostBannerShowing = false; }
}
