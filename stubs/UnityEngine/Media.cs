// Stand-in for the Unity engine: animation, particles, audio, renderers, lights and cameras, as
// timers and state only (nothing is drawn or heard).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public partial class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
		public AnimationClip() { }
		/// <summary>Host convenience: a clip with a name and a length in seconds.</summary>
		public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default) { this.name = name; this.length = length; this.wrapMode = wrapMode; }
	}

	public partial class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1f;
		public WrapMode wrapMode;
		public bool enabled;
		internal bool queued;
		public float length { get { return clip.length; } }
	}

	public partial class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		internal List<AnimationState> states = new List<AnimationState>();

		public void AddClip(AnimationClip c, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { name = newName, clip = c, wrapMode = c.wrapMode });
			if (clip == null) clip = c;
		}
		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }

		public bool isPlaying { get { return states.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		AnimationState Default() { return clip == null ? null : states.FirstOrDefault(s => s.clip == clip) ?? this[clip.name]; }
		public bool Play() { AnimationState s = Default(); return s != null && Play(s.name); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) { Debug.Log("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState o in states) if (o != s) { o.enabled = false; o.queued = false; }
			Start(s);
			return true;
		}
		static void Start(AnimationState s) { s.enabled = true; s.queued = false; s.time = 0f; }
		/// <summary>
		/// Both overloads switch at once to the named state, stopping every other state, and ignore
		/// fadeLength, unlike Unity, which fades the weights over that time.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Blend(string name) { Blend(name, 1f, 0.3f); }
		public void Blend(string name, float targetWeight) { Blend(name, targetWeight, 0.3f); }
		/// <summary>
		/// The target weight and fade length are ignored: a state that is not playing just starts
		/// at time 0 alongside the others, and one already playing is left as it is, unlike Unity,
		/// which blends its weight toward the target.
		/// </summary>
		public void Blend(string name, float targetWeight, float fadeLength)
		{
			AnimationState s = this[name];
			if (s != null && !s.enabled) Start(s);
		}
		public AnimationState PlayQueued(string name)
		{
			AnimationState s = this[name];
			if (s == null) return null;
			if (!isPlaying) Play(name); else s.queued = true;
			return s;
		}
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.queued = false; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }

		internal override void EngineEnable() { if (playAutomatically && clip != null) Play(); }
		internal override void EngineDisable() { Stop(); }
		internal override void EngineUpdate(float dt)
		{
			bool ended = false;
			foreach (AnimationState s in states.Where(x => x.enabled).ToList())
			{
				s.time += dt * s.speed;
				WrapMode w = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) continue;
				if (s.time >= s.clip.length) { s.enabled = false; s.time = 0f; ended = true; }
			}
			if (ended && !isPlaying)
			{
				AnimationState next = states.FirstOrDefault(x => x.queued);
				if (next != null) Start(next);
			}
		}
	}

	public partial class ParticleSystem : Component
	{
		public partial struct Particle { public Vector3 position, velocity; public float lifetime, startLifetime, size; public Color color; }

		public float duration = 1f, startDelay, startLifetime = 1f, time;
		public bool loop, playOnAwake = true;
		bool playing, emitting;
		float aliveUntil;

		public bool isPlaying { get { return playing; } }

		IEnumerable<ParticleSystem> All(bool withChildren) { return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>() : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in All(withChildren)) { p.playing = p.emitting = true; p.time = -p.startDelay; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in All(withChildren)) { if (p.emitting) p.aliveUntil = Time.time + p.startLifetime; p.playing = p.emitting = false; } }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (ParticleSystem p in All(withChildren)) p.aliveUntil = 0f; }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			return All(withChildren).Any(p => p.playing || Time.time < p.aliveUntil);
		}
		/// <summary>Fills the array with the live particles, all at the system's position.</summary>
		public int GetParticles(Particle[] particles)
		{
			// The count is the full array length whenever the system is alive and 0 otherwise,
			// unlike Unity, which returns the real number of live particles and gives each its own
			// position and state.
			int n = IsAlive(false) ? particles.Length : 0;
			for (int i = 0; i < n; i++) particles[i] = new Particle { position = transform.position, lifetime = startLifetime, startLifetime = startLifetime, color = Color.white, size = 1f };
			return n;
		}

		internal override void EngineEnable() { if (playOnAwake) Play(false); }
		internal override void EngineUpdate(float dt)
		{
			if (!playing) return;
			time += dt;
			if (emitting && !loop && time >= duration) { emitting = false; aliveUntil = Time.time + startLifetime; }
			if (!emitting && Time.time >= aliveUntil && !loop) playing = false;
		}
	}

	public partial class AudioClip : Object
	{
		public float length = 1f;
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, time;
		public bool loop, playOnAwake = true;
		float startAt = -1f;
		bool playing;

		public bool isPlaying { get { return playing && Time.time >= startAt; } }
		public void Play() { playing = true; startAt = Time.time; time = 0f; }
		public void PlayDelayed(float delay) { playing = true; startAt = Time.time + delay; time = 0f; }
		public void Stop() { playing = false; }

		internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
		internal override void EngineDisable() { Stop(); }
		internal override void EngineUpdate(float dt)
		{
			if (!playing || Time.time < startAt) return;
			time = Time.time - startAt;
			if (!loop && (clip == null || time >= clip.length)) playing = false;
		}
	}

	public partial class Material : Object
	{
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; }
		public Material(string name) { this.name = name; }
	}

	public partial class Renderer : Component
	{
		public bool enabled = true;
		internal override bool IsEnabled { get { return enabled; } }
		public Material sharedMaterial;
		bool instanced;
		public Material material
		{
			get
			{
				if (!instanced && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; instanced = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = false; }
		}
		/// <summary>
		/// The bounds are centred on the object with the transform's world scale as their size, not
		/// computed from mesh geometry as Unity's Renderer.bounds is.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public partial class MeshRenderer : Renderer { }
	public partial class SkinnedMeshRenderer : Renderer { }
	public partial class TrailRenderer : Renderer { public float time = 5f; }

	public partial class LineRenderer : Renderer
	{
		internal Vector3[] points = new Vector3[2];
		public void SetVertexCount(int count) { Array.Resize(ref points, count); }
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		/// <summary>Host convenience: the points last set.</summary>
		public Vector3[] positions { get { return (Vector3[])points.Clone(); } }
	}

	public partial class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public partial class Camera : Behaviour
	{
		public static Camera main { get { GameObject g = GameObject.FindGameObjectWithTag("MainCamera"); return g == null ? null : g.GetComponent<Camera>(); } }
		public static Camera mainCamera { get { return main; } }
	}

	public partial class Texture2D : Object { }
}
