// Stand-in for HOTween: tweens a named field or property (float, int, Vector3, Color) of any object
// frame by frame, alone or in sequences.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType { EaseInQuad, EaseOutQuad }

	public static class HOTween
	{
		/// Starts at once; the starting values are read on its first step.
		public static Tweener To (object target, float duration, TweenParms parms)
		{
			Tweener t = new Tweener(target, duration, parms);
			HOTweenDriver.Get().running.Add(t);
			return t;
		}

		public static Tweener To (object target, float duration, string propName, object endValue)
		{
			return To(target, duration, new TweenParms().Prop(propName, endValue));
		}
	}

	public class TweenParms
	{
		internal List<string> names = new List<string>();
		internal List<object> values = new List<object>();
		internal List<bool> relatives = new List<bool>();
		internal EaseType ease = EaseType.EaseOutQuad;

		/// A relative end value is added to the starting value.
		public TweenParms Prop (string name, object endValue, bool relative = false)
		{
			names.Add(name);
			values.Add(endValue);
			relatives.Add(relative);
			return this;
		}

		public TweenParms Ease (EaseType easeType)
		{
			ease = easeType;
			return this;
		}
	}

	public class Tweener
	{
		object target;
		float duration, elapsed;
		TweenParms parms;
		float[][] start, end;
		bool killed;

		internal Tweener (object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
		}

		public void Kill ()
		{
			killed = true;
		}

		/// Advances by dt; true once finished, killed, or its target is destroyed.
		internal bool Step (float dt)
		{
			if (killed || (target is UnityEngine.Object && (UnityEngine.Object)target == null)) return true;
			int n = parms.names.Count;
			if (start == null)
			{
				start = new float[n][];
				end = new float[n][];
				for (int i = 0; i < n; i++)
				{
					start[i] = Split(Get(parms.names[i]));
					end[i] = Split(parms.values[i]);
					if (parms.relatives[i]) for (int k = 0; k < end[i].Length; k++) end[i][k] += start[i][k];
				}
			}
			elapsed += dt;
			float t = duration > 0f ? Math.Min(elapsed / duration, 1f) : 1f;
			float f = parms.ease == EaseType.EaseInQuad ? t * t : t * (2f - t);
			for (int i = 0; i < n; i++)
			{
				float[] v = new float[start[i].Length];
				for (int k = 0; k < v.Length; k++) v[k] = start[i][k] + (end[i][k] - start[i][k]) * f;
				Set(parms.names[i], v);
			}
			return t >= 1f;
		}

		const BindingFlags Pub = BindingFlags.Public | BindingFlags.Instance;

		object Get (string name)
		{
			PropertyInfo pi = target.GetType().GetProperty(name, Pub);
			return pi != null ? pi.GetValue(target, null) : target.GetType().GetField(name, Pub).GetValue(target);
		}

		void Set (string name, float[] v)
		{
			PropertyInfo pi = target.GetType().GetProperty(name, Pub);
			Type type = pi != null ? pi.PropertyType : target.GetType().GetField(name, Pub).FieldType;
			object value;
			if (type == typeof(Vector3)) value = new Vector3(v[0], v[1], v[2]);
			else if (type == typeof(Color)) value = new Color(v[0], v[1], v[2], v[3]);
			else if (type == typeof(int)) value = (int)Math.Round(v[0]);
			else value = v[0];
			if (pi != null) pi.SetValue(target, value, null);
			else target.GetType().GetField(name, Pub).SetValue(target, value);
		}

		static float[] Split (object v)
		{
			if (v is Vector3) { Vector3 a = (Vector3)v; return new float[] { a.x, a.y, a.z }; }
			if (v is Color) { Color c = (Color)v; return new float[] { c.r, c.g, c.b, c.a }; }
			return new float[] { Convert.ToSingle(v) };
		}
	}

	public class SequenceParms
	{
		internal Action onComplete;

		/// A finished sequence is always dropped; the callers ask for that.
		public SequenceParms AutoKill (bool active)
		{
			return this;
		}

		public SequenceParms OnComplete (Action callback)
		{
			onComplete = callback;
			return this;
		}
	}

	/// Runs its tweeners and pauses one after another once played.
	public class Sequence
	{
		SequenceParms parms;
		List<object> items = new List<object>();
		int index;
		float waited;

		public Sequence (SequenceParms parms)
		{
			this.parms = parms;
		}

		/// The tweener now runs only as part of this sequence.
		public void Append (Tweener tweener)
		{
			HOTweenDriver.Get().running.Remove(tweener);
			items.Add(tweener);
		}

		public void AppendInterval (float duration)
		{
			items.Add(duration);
		}

		public void Play ()
		{
			HOTweenDriver.Get().running.Add(this);
		}

		internal bool Step (float dt)
		{
			for (; index < items.Count; index++, dt = 0f)
			{
				Tweener t = items[index] as Tweener;
				if (t != null) { if (!t.Step(dt)) return false; }
				else
				{
					waited += dt;
					if (waited < (float)items[index]) return false;
					waited = 0f;
				}
			}
			if (parms.onComplete != null) parms.onComplete();
			return true;
		}
	}

	/// Hidden object that steps the running tweens each frame; made again when it has been destroyed.
	class HOTweenDriver : MonoBehaviour
	{
		static HOTweenDriver instance;
		internal List<object> running = new List<object>();

		internal static HOTweenDriver Get ()
		{
			if (instance == null)
			{
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				instance = go.AddComponent<HOTweenDriver>();
			}
			return instance;
		}

		void Update ()
		{
			foreach (object o in running.ToArray())
			{
				Tweener t = o as Tweener;
				if (t != null ? t.Step(Time.deltaTime) : ((Sequence)o).Step(Time.deltaTime)) running.Remove(o);
			}
		}
	}
}
