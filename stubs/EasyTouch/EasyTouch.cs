// Stand-in for the EasyTouch plug-in: the touch object of the scene (instance, enable), the Gesture
// it reports, its touch start / simple tap / double tap events, and Host.Touch to deliver a touch.
using UnityEngine;

/// What a touch was: how many fingers, the world point it fell on and the object there.
public class Gesture
{
	public int touchCount;
	public Vector3 point;
	public GameObject pickObject;
}

public class EasyTouch : MonoBehaviour
{
	public delegate void TouchHandler (Gesture gesture);

	public static event TouchHandler On_TouchStart;
	public static event TouchHandler On_SimpleTap;
	public static event TouchHandler On_DoubleTap;

	/// The EasyTouch of the loaded scene; touches are raised only while its enable is true.
	public static EasyTouch instance;
	public bool enable = true;

	/// A second tap on the same object within this many seconds is a double tap.
	const float DoubleTapTime = 0.3f;

	static GameObject lastTapObject;
	static float lastTapTime;

	static EasyTouch ()
	{
		Host.OnReset += () => { instance = null; On_TouchStart = On_SimpleTap = On_DoubleTap = null; lastTapObject = null; };
	}

	void Awake () { instance = this; }

	void OnDestroy () { if (instance == this) instance = null; }

	internal static void Touch (GameObject pickObject, Vector3 point, int touchCount)
	{
		if (instance == null || !instance.enable) return;
		Gesture g = new Gesture { touchCount = touchCount, point = point, pickObject = pickObject };
		if (On_TouchStart != null) On_TouchStart(g);
		bool isDouble = lastTapObject != null && lastTapObject == pickObject && Time.time - lastTapTime <= DoubleTapTime;
		lastTapObject = isDouble ? null : pickObject;
		lastTapTime = Time.time;
		TouchHandler tap = isDouble ? On_DoubleTap : On_SimpleTap;
		if (tap != null) tap(g);
	}
}

namespace UnityEngine
{
	public static partial class Host
	{
		/// <summary>A touch with touchCount fingers on pickObject at the world point: raises touch
		/// start, then a simple tap (a double tap when it repeats a tap on the same object within
		/// 0.3 s).</summary>
		public static void Touch (GameObject pickObject, Vector3 point, int touchCount = 1)
		{
			EasyTouch.Touch(pickObject, point, touchCount);
		}
	}
}
