/*
 * Asks Kamcord to capture a frame just before each camera render.
 */
using UnityEngine;

public class CaptureFrame : MonoBehaviour {

	void OnPreRender ()
	{
		Kamcord.CaptureFrame();
	}
}
