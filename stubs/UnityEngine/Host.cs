// Stand-in for the Unity engine: the host's part. It keeps the one world of this process, registers
// prefabs (Resources) and scenes, loads scenes and runs frames for the example and the tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static partial class Host
	{
		/// <summary>Length of one frame and of one physics step, in unscaled seconds.</summary>
		public const float FrameTime = 0.02f;
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> Errors = new List<string>();
		/// <summary>Raised by Reset, so that stand-ins can drop their static state.</summary>
		public static event Action OnReset;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<Action> nextFrame = new List<Action>();
		static readonly List<Component> awakeQueue = new List<Component>();
		internal static int buildingAsset, deferAwake, frames;
		internal static int pendingLevel = -1;
		internal static AsyncOperation pendingOp;
		internal static readonly List<int> moreAdditive = new List<int>();	// further additive loads asked for in the same frame, in order
		internal static bool additive, inFrame;

		internal class Invocation { public MonoBehaviour owner; public string method; public double at; public float repeat; }

		/// <summary>Starts afresh: an empty world at time 0, no prefabs or scenes, PlayerPrefs as last saved.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); prefabs.Clear(); scenes.Clear();
			nextFrame.Clear(); awakeQueue.Clear(); moreAdditive.Clear(); Log.Clear(); Errors.Clear();
			buildingAsset = deferAwake = 0; pendingLevel = -1; pendingOp = null; inFrame = false;
			Time.now = 0; Time.timeScale = 1f;
			Application.loadedLevel = -1; Application.loadedLevelName = "";
			Physics.Reset(); Input.axes.Clear();
			// Random is reseeded with the fixed seed 1 on every Reset, so a run repeats exactly;
			// Unity seeds it differently at each launch.
			Random.rng = new System.Random(1);
			PlayerPrefs.Reload();
			if (OnReset != null) OnReset();
		}

		/// <summary>Makes a prefab: an asset outside the scene, served by Resources.Load(path).
		/// Objects created inside build() belong to it.</summary>
		public static GameObject Prefab(string path, Action<GameObject> build = null)
		{
			buildingAsset++;
			try
			{
				GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				if (build != null) build(go);
				prefabs[path] = go;
				return go;
			}
			finally { buildingAsset--; }
		}

		/// <summary>Registers a scene; its build index is the order of registration.</summary>
		public static void Scene(string name, Action build)
		{
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		/// <summary>Loads a scene at once, as Application.LoadLevel does at the end of a frame.</summary>
		public static void Load(string name) { Application.LoadLevel(name); if (!inFrame) LoadPending(); }

		/// <summary>Runs frames for the given game time (unscaled).</summary>
		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < n; i++) Frame();
		}

		/// <summary>Calls an action at the start of the next frame (for stand-ins that answer later).</summary>
		public static void NextFrame(Action a) { nextFrame.Add(a); }

		public static void Frame()
		{
			inFrame = true;
			try
			{
				Time.now += (double)FrameTime * Time.timeScale;
				frames++;
				foreach (Action a in nextFrame.ToList()) { nextFrame.Remove(a); Try(a); }
				foreach (Component c in Behaviours().Where(b => !b.started).ToList())
					if (!c.destroyed && c.gameObject.activeInHierarchy && c.IsEnabled && !c.started) { c.started = true; Messages.Call(c, "Start"); }
				// Unity runs FixedUpdate zero or more times per frame with an unscaled fixed step;
				// this stub runs it exactly once per frame, skips it while timeScale is 0, and
				// scales the physics step by timeScale instead.
				if (Time.timeScale > 0)
				{
					foreach (Component c in Behaviours().Where(b => b.started).ToList()) Call(c, "FixedUpdate");
					Physics.Step(FrameTime * Time.timeScale);
				}
				foreach (Component c in Behaviours().Where(b => b.started).ToList()) Call(c, "Update");
				foreach (Invocation i in invokes.ToList())
				{
					if (!invokes.Contains(i) || Time.now < i.at - 1e-5) continue;
					if (i.owner.destroyed) { invokes.Remove(i); continue; }
					if (i.repeat > 0) i.at += Math.Max(i.repeat, 0.0001f); else invokes.Remove(i);
					Messages.Call(i.owner, i.method);
				}
				foreach (Coroutine c in coroutines.ToList())
					if (!c.done && !c.endOfFrame && c.frame < frames && (c.waitFor == null || c.waitFor())) c.Step();
				foreach (GameObject go in ActiveObjects().ToList())
					foreach (Component c in go.components.ToList()) if (c.IsEnabled) c.EngineUpdate(Time.deltaTime);
				foreach (Component c in Behaviours().Where(b => b.started).ToList()) Call(c, "LateUpdate");
				foreach (Camera cam in ActiveObjects().Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToList())
					foreach (Component c in cam.gameObject.components.ToList()) if (c.IsEnabled) Messages.Call(c, "OnPreRender");
				foreach (Coroutine c in coroutines.ToList())
					if (!c.done && c.endOfFrame) c.Step();
				coroutines.RemoveAll(c => c.done);
				foreach (KeyValuePair<Object, float> d in destroyQueue.ToList())
					if (Time.now >= d.Value - 1e-5) { destroyQueue.Remove(d); DestroyNow(d.Key); }
				if (pendingOp != null && !pendingOp.started) pendingOp.started = true;
				else LoadPending();
			}
			finally { inFrame = false; }
		}

		static void Call(Component c, string m)
		{
			if (!c.destroyed && c.IsEnabled && c.gameObject.activeInHierarchy) Messages.Call(c, m);
		}

		static void Try(Action a) { try { a(); } catch (Exception e) { Exception(e); } }

		internal static void Exception(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static IEnumerable<GameObject> ActiveObjects() { return objects.Where(g => !g.destroyed && g.activeInHierarchy); }
		static IEnumerable<Component> Behaviours()
		{
			return ActiveObjects().SelectMany(g => g.components).Where(c => c is MonoBehaviour && !c.destroyed);
		}
		internal static IEnumerable<GameObject> Hierarchy(GameObject go)
		{
			yield return go;
			foreach (Transform c in go.transform.children.ToList())
				foreach (GameObject g in Hierarchy(c.gameObject)) yield return g;
		}

		// Lifecycle: Awake and OnEnable run when a component is added to an active object, or when the
		// object becomes active; inside a scene build or an Instantiate they wait until it is complete.
		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.isAsset) return;
			if (deferAwake > 0) { awakeQueue.Add(c); return; }
			if (c.gameObject.activeInHierarchy) Wake(c);
		}
		internal static void FlushAwake()
		{
			if (deferAwake > 0) return;
			List<Component> list = awakeQueue.ToList();
			awakeQueue.Clear();
			foreach (Component c in list) if (!c.destroyed && c.gameObject.activeInHierarchy && !c.awoken) Wake(c);
		}
		static void Wake(Component c)
		{
			c.awoken = true;
			Messages.Call(c, "Awake");
			if (c.IsEnabled && !c.destroyed) { Messages.Call(c, "OnEnable"); c.EngineEnable(); }
		}
		internal static void Activated(GameObject go)
		{
			foreach (GameObject g in Hierarchy(go).ToList())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToList())
				{
					if (c.destroyed) continue;
					if (!c.awoken) Wake(c);
					else if (c.IsEnabled) { Messages.Call(c, "OnEnable"); c.EngineEnable(); }
				}
			}
		}
		internal static void Deactivating(GameObject go)
		{
			foreach (GameObject g in Hierarchy(go).ToList())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToList())
					if (c.awoken && c.IsEnabled && !c.destroyed) { Messages.Call(c, "OnDisable"); c.EngineDisable(); }
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				List<GameObject> all = Hierarchy(go).ToList();
				bool active = go.activeInHierarchy;
				if (active) Deactivating(go);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToList()) if (c.awoken) Messages.Call(c, "OnDestroy");
				foreach (GameObject g in all)
				{
					g.destroyed = true;
					foreach (Component c in g.components) Forget(c);
					objects.Remove(g);
				}
				if (go.transform.parentInternal != null) go.transform.parentInternal.children.Remove(go.transform);
				return;
			}
			Component comp = (Component)o;
			if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
			if (comp.awoken && comp.IsEnabled && comp.gameObject.activeInHierarchy) { Messages.Call(comp, "OnDisable"); comp.EngineDisable(); }
			if (comp.awoken) Messages.Call(comp, "OnDestroy");
			Forget(comp);
			comp.gameObject.components.Remove(comp);
		}
		static void Forget(Component c)
		{
			c.destroyed = true;
			foreach (Coroutine co in coroutines) if (co.owner == c) co.done = true;
			invokes.RemoveAll(i => i.owner == c);
		}

		internal static void LoadPending()
		{
			if (pendingLevel < 0) return;
			int index = pendingLevel;
			pendingLevel = -1;
			AsyncOperation op = pendingOp;
			pendingOp = null;
			if (!additive)
				foreach (GameObject go in objects.Where(g => g.transform.parentInternal == null && !g.keep).ToList()) DestroyNow(go);
			Application.loadedLevel = index;
			Application.loadedLevelName = scenes[index].Key;
			deferAwake++;
			try { scenes[index].Value(); }
			catch (Exception e) { Exception(e); }
			finally { deferAwake--; }
			FlushAwake();
			if (op != null) { op.progress = 1f; op.isDone = true; }
			foreach (GameObject go in ActiveObjects().ToList())
				foreach (Component c in go.components.ToList()) Messages.Call(c, "OnLevelWasLoaded", index, true);
			if (moreAdditive.Count > 0) { pendingLevel = moreAdditive[0]; moreAdditive.RemoveAt(0); LoadPending(); }
		}

		/// <summary>Sends OnApplicationPause(paused) to every script, as the engine does when the app is
		/// paused or resumed.</summary>
		public static void Pause(bool paused)
		{
			foreach (GameObject go in ActiveObjects().ToList())
				foreach (Component c in go.components.ToList()) Messages.Call(c, "OnApplicationPause", paused, true);
		}
	}
}
