// Stand-in for uSequencer: a sequence plays the timed events found under it on their affected objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// Menu path of an event type (editor only; nothing is kept).
[AttributeUsage(AttributeTargets.Class)]
public class USequencerEventAttribute : Attribute
{
	public USequencerEventAttribute (string path) { }
}

/// Display name of an event type (editor only; nothing is kept).
[AttributeUsage(AttributeTargets.Class)]
public class USequencerFriendlyNameAttribute : Attribute
{
	public USequencerFriendlyNameAttribute (string name) { }
}

/// An event on a sequence: fired at FireTime, processed for Duration seconds, stopped when the sequence ends.
public abstract class USEventBase : MonoBehaviour
{
	public GameObject AffectedObject;
	public float FireTime;
	public float Duration;

	public abstract void FireEvent ();

	/// runningTime: seconds since the event fired.
	public abstract void ProcessEvent (float runningTime);

	public virtual void StopEvent () { }
}

/// Plays for Duration seconds; the events are the USEventBase components on it and its children.
public class USSequencer : MonoBehaviour
{
	public float Duration;

	public bool IsPlaying { get; private set; }
	public float RunningTime { get; private set; }

	List<USEventBase> events, fired;

	/// Starts from the beginning (a running sequence goes on).
	public void Play ()
	{
		if (IsPlaying) return;
		RunningTime = 0f;
		events = GetComponentsInChildren<USEventBase>().OrderBy(e => e.FireTime).ToList();
		fired = new List<USEventBase>();
		IsPlaying = true;
	}

	void Update ()
	{
		if (!IsPlaying) return;
		RunningTime = Math.Min(RunningTime + Time.deltaTime, Duration);
		foreach (USEventBase e in events)
		{
			if (e.FireTime > RunningTime) break;
			if (!fired.Contains(e))
			{
				fired.Add(e);
				e.FireEvent();
			}
			else if (RunningTime < e.FireTime + e.Duration) e.ProcessEvent(RunningTime - e.FireTime);
		}
		if (RunningTime >= Duration)
		{
			IsPlaying = false;
			foreach (USEventBase e in fired) e.StopEvent();
		}
	}
}
