// Stand-in for Flurry analytics: every call logs the event name and its parameters.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every call only writes a log line; nothing reaches Flurry here, unlike the real service.
/// </summary>
public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool enableLogging, bool enableCrashReporting) { Debug.Log("Flurry: start session"); }
	public static void onEndSession() { Debug.Log("Flurry: end session"); }
	public static void onPageView() { Debug.Log("Flurry: page view"); }
	public static void logEvent(string eventName, bool isTimed) { logEvent(eventName, null, isTimed); }

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
	{
		string text = "Flurry: event " + eventName + (isTimed ? " (timed)" : "");
		if (parameters != null)
			foreach (KeyValuePair<string, string> p in parameters) text += " " + p.Key + "=" + p.Value;
		Debug.Log(text);
	}

	public static void endTimedEvent(string eventName) { Debug.Log("Flurry: end timed event " + eventName); }
}
