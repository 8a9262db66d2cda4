// Stand-in for the ads and analytics plug-ins (Chartboost, AppsFlyer, Flurry, GameAnalytics and its example): each records what it is told.
using System.Collections.Generic;
using UnityEngine;

public enum CBLocation { Menu }

public static class ChartboostAndroid
{
	public static List<string> told = new List<string>();

	static ChartboostAndroid () { Host.OnReset += () => told.Clear(); }

	public static void init (string appId, string appSignature, bool option) { told.Add("init " + appId + " " + appSignature + " " + option); }
	public static void setImpressionsUseActivities (bool use) { told.Add("setImpressionsUseActivities " + use); }
	public static void showInterstitial (CBLocation location) { told.Add("showInterstitial " + location); }
}

public static class AppsFlyer
{
	public static List<string> told = new List<string>();

	static AppsFlyer () { Host.OnReset += () => told.Clear(); }

	public static void setAppsFlyerKey (string key) { told.Add("setAppsFlyerKey " + key); }
	public static void trackAppLaunch () { told.Add("trackAppLaunch"); }
}

public static class FlurryBinding
{
	public static List<string> events = new List<string>();

	static FlurryBinding () { Host.OnReset += () => events.Clear(); }

	/// <summary>
	/// isTimed is ignored and only the name is recorded, whereas Flurry, given true, starts a timed
	/// event that runs until it is ended.
	/// </summary>
	public static void logEvent (string eventName, bool isTimed) { events.Add(eventName); }
}

public static class GA
{
	public static class API
	{
		public static class Design
		{
			public static List<string> events = new List<string>();

			static Design () { Host.OnReset += () => events.Clear(); }

			public static void NewEvent (string eventName) { events.Add(eventName); }
		}
	}
}

// The analytics example's high-score keeper: records where each game ended.
public static class GA_ExampleHighScore
{
	public static List<Vector3> gameOvers = new List<Vector3>();

	static GA_ExampleHighScore () { Host.OnReset += () => gameOvers.Clear(); }

	public static void GameOver (Vector3 position) { gameOvers.Add(position); }
}
