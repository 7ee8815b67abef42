using UnityEngine;
using System.Collections.Generic;

// Analytics event logger: starts the analytics session with the config's key and hands every event
// (with its parameter) to it, logging it too in a debug build.
public class FlurryControllerScript : MonoBehaviour
{
	public static FlurryControllerScript instance { get; private set; }

	void Awake()
	{
		instance = this;
		// The player is an Android device (Application.platform); a debug build reports under its own key.
		ConfigCommonScript config = ConfigCommonScript.instance;
		FlurryAnalytics.startSession(Debug.isDebugBuild ? config.androidApplicationKeyDebug : config.androidApplicationKey);
	}

	public void LogEvent(string eventName)
	{
		Log(eventName);
		FlurryAnalytics.logEvent(eventName);
	}

	public void LogEventWithParameters(string eventName, string parameterName, string parameterValue)
	{
		Log(eventName + " " + parameterName + "=" + parameterValue);
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add(parameterName, parameterValue);
		FlurryAnalytics.logEvent(eventName, parameters);
	}

	void Log(string entry)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("Flurry event: " + entry);
		}
	}
}
