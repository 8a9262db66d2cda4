/*
 * Forwards EasyTouch's global touch-start, tap and double-tap events to this object's listeners on
 * onTouchStart, onTap and onDoubleTap, but only for gestures whose picked object is this
 * GameObject.
 */
using UnityEngine;

/// <summary>
/// Raises the EasyTouch touches that fall on this object as its own events.
/// </summary>
public class InputManager : MonoBehaviour
{
	public delegate void TouchEvent (Gesture gesture);

	public event TouchEvent onTap;
	public event TouchEvent onDoubleTap;
	public event TouchEvent onTouchStart;

	void OnEnable ()
	{
		EasyTouch.On_TouchStart += TouchStart;
		EasyTouch.On_SimpleTap += SimpleTap;
		EasyTouch.On_DoubleTap += DoubleTap;
	}

	/// <summary>
	/// The EasyTouch events are static, so handlers left attached would still run after this object
	/// is disabled or destroyed.
	/// </summary>
	void OnDisable ()
	{
		EasyTouch.On_TouchStart -= TouchStart;
		EasyTouch.On_SimpleTap -= SimpleTap;
		EasyTouch.On_DoubleTap -= DoubleTap;
	}

	void TouchStart (Gesture gesture)
	{
		if(gesture.pickObject == gameObject && onTouchStart != null)
			onTouchStart(gesture);
	}

	void SimpleTap (Gesture gesture)
	{
		if(gesture.pickObject == gameObject && onTap != null)
			onTap(gesture);
	}

	void DoubleTap (Gesture gesture)
	{
		if(gesture.pickObject == gameObject && onDoubleTap != null)
			onDoubleTap(gesture);
	}
}
