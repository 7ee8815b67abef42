using UnityEngine;
using System.Collections.Generic;

// Analytics event logger: records every event (with its parameter) and logs it in a debug build.
public class FlurryControllerScript : MonoBehaviour
{
	public static FlurryControllerScript instance { get; private set; }

	// Every event logged this session, e.g. "RateApp" or "RewardVideoAd Type=Tokens".
	public List<string> loggedEvents = new List<string>();

	void Awake()
	{
		instance = this;
	}

	public void LogEvent(string eventName)
	{
		Record(eventName);
	}

	public void LogEventWithParameters(string eventName, string parameterName, string parameterValue)
	{
		Record(eventName + " " + parameterName + "=" + parameterValue);
	}

	void Record(string entry)
	{
		loggedEvents.Add(entry);
		if (Debug.isDebugBuild)
		{
			Debug.Log("Flurry event: " + entry);
		}
	}
}
