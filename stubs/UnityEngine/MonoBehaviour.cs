// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke, the yield instructions,
// Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed partial class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done, endOfFrame;
		internal float resumeAt;
		internal int frame;	// the frame it last ran in: a coroutine runs at most once a frame
		internal Func<bool> waitFor;

		/// <summary>Runs the routine until its next yield; returns false once it has ended.</summary>
		internal void Step()
		{
			waitFor = null; endOfFrame = false; frame = Host.frames;
			while (stack.Count > 0)
			{
				if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; return; }
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Host.Exception(e); done = true; return; }
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) { double at = Time.now + ((WaitForSeconds)y).seconds - 1e-5; waitFor = () => Time.now >= at; }
				else if (y is WaitForEndOfFrame) endOfFrame = true;
				else if (y is Coroutine) { Coroutine c = (Coroutine)y; waitFor = () => c.done; }
				else if (y is AsyncOperation) { AsyncOperation op = (AsyncOperation)y; waitFor = () => op.isDone; }
				return;
			}
			done = true;
		}
	}

	public partial class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return StartRoutine(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo m = Messages.Find(GetType(), methodName).FirstOrDefault();
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return StartRoutine(e, methodName);
		}
		Coroutine StartRoutine(IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { owner = this, methodName = name };
			c.stack.Push(routine);
			if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); c.done = true; return c; }
			c.Step();
			if (!c.done) Host.coroutines.Add(c);
			return c;
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Host.coroutines) if (c.owner == this && c.methodName == methodName) c.done = true;
		}
		public void StopAllCoroutines() { foreach (Coroutine c in Host.coroutines) if (c.owner == this) c.done = true; }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Time.now + time, repeat = repeatRate });
		}
		public void CancelInvoke() { Host.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
	}

	public static partial class Time
	{
		internal static double now;
		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return Host.FrameTime * timeScale; } }
		/// <summary>
		/// Read-only here and equal to Host.FrameTime, the same unscaled value that deltaTime is
		/// built from. In Unity, fixedDeltaTime can be assigned and is set separately from the
		/// frame rate.
		/// </summary>
		public static float fixedDeltaTime { get { return Host.FrameTime; } }
		public static float timeScale = 1f;
	}

	public static partial class Debug
	{
		public static void Log(object message) { Host.Log.Add(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Log(message); Host.Errors.Add(message == null ? "Null" : message.ToString()); }
	}
}
