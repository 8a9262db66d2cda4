// Stand-in for the Kamcord video recorder: counts the frames it is given to capture.
using UnityEngine;

public static class Kamcord
{
	public static int framesCaptured;

	static Kamcord () { Host.OnReset += () => framesCaptured = 0; }

	public static void CaptureFrame () { framesCaptured++; }
}

// Implemented by a custom recording UI; the game's implementation uses no callbacks.
public interface KamcordCustomUICallbackInterface
{
}
