// Stand-in for iTween: MoveTo moves an object to a world position over time; Stop halts it.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// Added to the moved object: after the delay it moves from where it is to the target position,
/// either in the given time or at the given speed (units per second), then removes itself.
/// The callers name only the linear easing; the "name" key labels a tween and changes nothing here.
public class iTween : MonoBehaviour
{
	public enum EaseType { linear }

	Hashtable args;
	Vector3 from, to;
	float time, speed, delay, elapsed;
	bool started;

	public static Hashtable Hash (params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	/// A new move replaces the one the object is making; the same move asked again (callers repeat
	/// it each frame) lets that one carry on.
	public static void MoveTo (GameObject target, Hashtable args)
	{
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.enabled && old.args.Count == args.Count && args.Keys.Cast<object>().All(k => old.args.ContainsKey(k) && Equals(old.args[k], args[k]))) return;
		Stop(target);
		iTween t = target.AddComponent<iTween>();
		t.args = args;
		t.to = (Vector3)args["position"];
		if (args.ContainsKey("time")) t.time = Convert.ToSingle(args["time"]);
		if (args.ContainsKey("speed")) t.speed = Convert.ToSingle(args["speed"]);
		if (args.ContainsKey("delay")) t.delay = Convert.ToSingle(args["delay"]);
	}

	public static void Stop (GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>())
		{
			t.enabled = false;
			Destroy(t);
		}
	}

	void Update ()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!started)
		{
			started = true;
			elapsed -= delay;
			from = transform.position;
			if (time <= 0f) time = Vector3.Distance(from, to) / speed;
		}
		if (elapsed >= time)
		{
			transform.position = to;
			enabled = false;
			Destroy(this);
		}
		else transform.position = Vector3.Lerp(from, to, elapsed / time);
	}
}
