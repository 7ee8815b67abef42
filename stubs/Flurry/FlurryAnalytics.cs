// Stand-in for the Flurry analytics service: a plain stand-in, not Flurry's code. Nothing is sent
// anywhere: it keeps the key the session was started with and every event it is sent, in order, for the
// host to read. A new host world (Host.Reset) forgets both.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAnalytics
{
	public static string hostSessionKey { get; private set; }
	// Each event as "name", or "name parameter=value" for each parameter.
	public static readonly List<string> hostEvents = new List<string>();

	static FlurryAnalytics()
	{
		Host.onReset += () =>
		{
			hostSessionKey = null;
			hostEvents.Clear();
		};
	}

	public static void startSession(string apiKey)
	{
		hostSessionKey = apiKey;
	}

	public static void logEvent(string eventName)
	{
		hostEvents.Add(eventName);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		foreach (KeyValuePair<string, string> parameter in parameters)
		{
			eventName += " " + parameter.Key + "=" + parameter.Value;
		}
		hostEvents.Add(eventName);
	}
}
