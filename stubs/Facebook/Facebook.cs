// Stand-in for the Facebook sign-in plug-in: no session until a test's own LogIn call; the game's requests are only recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum FacebookSessionLoginBehavior { ssoOnly }

public static class FacebookManager
{
	public static Action preLoginSucceededEvent, reauthorizationSucceededEvent;

	static FacebookManager () { Host.OnReset += () => { preLoginSucceededEvent = reauthorizationSucceededEvent = null; }; }
}

public static class FacebookAndroid
{
	static bool session;
	public static List<string> friendIds = new List<string>();	// the signed-in user's friends
	// What the game asked for.
	public static FacebookSessionLoginBehavior loginBehavior;
	public static string[] publishPermissionsAsked, readPermissionsAsked;
	public static string lastDialog;
	public static Dictionary<string, string> lastDialogOptions;

	static FacebookAndroid ()
	{
		Host.OnReset += () => {
			session = false; friendIds.Clear(); loginBehavior = default(FacebookSessionLoginBehavior);
			publishPermissionsAsked = readPermissionsAsked = null; lastDialog = null; lastDialogOptions = null;
		};
	}

	// Only a test calls this: the user signs in (with these friends) and the pending login succeeds.
	public static void LogIn (params string[] friends)
	{
		session = true;
		friendIds = new List<string>(friends);
		if (FacebookManager.preLoginSucceededEvent != null) FacebookManager.preLoginSucceededEvent();
	}

	public static bool isSessionValid () { return session; }

	public static void setSessionLoginBehavior (FacebookSessionLoginBehavior behavior) { loginBehavior = behavior; }

	public static void loginWithPublishPermissions (string[] permissions) { publishPermissionsAsked = permissions; }

	// Granted only within a session the test opened.
	public static void reauthorizeWithReadPermissions (string[] permissions)
	{
		readPermissionsAsked = permissions;
		if (session && FacebookManager.reauthorizationSucceededEvent != null) FacebookManager.reauthorizationSucceededEvent();
	}

	public static void showDialog (string dialog, Dictionary<string, string> options) { lastDialog = dialog; lastDialogOptions = options; }
}

public class Facebook
{
	public static Facebook instance = new Facebook();

	// Answers (error, friends); without a session the error is set and the list is empty.
	public void getFriends (Action<string, FacebookFriendsResult> completionHandler)
	{
		var result = new FacebookFriendsResult();
		if (FacebookAndroid.isSessionValid()) foreach (string id in FacebookAndroid.friendIds) result.data.Add(new FacebookFriend { id = id });
		completionHandler(FacebookAndroid.isSessionValid() ? null : "no session", result);
	}
}

public class FacebookFriendsResult
{
	public List<FacebookFriend> data = new List<FacebookFriend>();
}

public class FacebookFriend
{
	public string id;
}
