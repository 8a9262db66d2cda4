// Stand-in for the YouTube player plug-in (a device): a video "plays" for videoLength seconds of game time, or until the host calls EndVideo.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IYoutubeBinding
{
	public static float videoLength = 5f;	// host setting: seconds a video lasts
	public static bool autoCloseOnComplete;
	public static string url, quality;	// the last video asked for
	public static bool isPlaying;
	internal static float startTime;

	static IYoutubeBinding () { Host.OnReset += () => { videoLength = 5f; autoCloseOnComplete = false; url = quality = null; isPlaying = false; }; }

	public static void SetAutoCloseOnComplete (bool close) { autoCloseOnComplete = close; }

	public static bool PlayVideo (string videoUrl, string videoQuality)
	{
		url = videoUrl; quality = videoQuality;
		isPlaying = true; startTime = Time.time;
		IYoutubeDelegate.Report(IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStatePlaying);
		return true;
	}

	// The video ends (the host may call this to end it early).
	public static void EndVideo ()
	{
		if (!isPlaying) return;
		isPlaying = false;
		IYoutubeDelegate.Report(IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStateFinish);
	}
}

// Receives the player's state changes; while a video plays it watches the clock, frame by frame.
public class IYoutubeDelegate : MonoBehaviour
{
	public enum MPMoviePlaybackState { MPMoviePlaybackStatePlaying, MPMoviePlaybackStateFinish }

	public event Action<MPMoviePlaybackState> MPMoviePlaybackStateCallback;

	static List<IYoutubeDelegate> live = new List<IYoutubeDelegate>();

	static IYoutubeDelegate () { Host.OnReset += () => live.Clear(); }

	void OnEnable () { live.Add(this); }
	void OnDisable () { live.Remove(this); }

	void Update ()
	{
		if (IYoutubeBinding.isPlaying && Time.time - IYoutubeBinding.startTime >= IYoutubeBinding.videoLength) IYoutubeBinding.EndVideo();
	}

	internal static void Report (MPMoviePlaybackState state)
	{
		foreach (IYoutubeDelegate d in live.ToArray())
			if (d.MPMoviePlaybackStateCallback != null) d.MPMoviePlaybackStateCallback(state);
	}
}
