// Stand-in for the Unity engine: rigidbodies under gravity, sphere and box colliders, triggers,
// collisions, OverlapSphere and Raycast. No solver: bodies move by their velocity and pass through.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public partial struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get { return extents * 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	public partial struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public partial class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public partial class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool useGravity = true, isKinematic;

		/// <summary>A body of mass 1: a force or acceleration acts over one physics step, an impulse or a
		/// velocity change at once.</summary>
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
		}

		internal void Integrate(float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			transform.position += velocity * dt;
			if (angularVelocity != Vector3.zero)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}

	public partial class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		public Vector3 center;
		internal override bool IsEnabled { get { return enabled; } }
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }
		public virtual Bounds bounds { get { return new Bounds(worldCenter, Vector3.zero); } }
		internal virtual float SphereRadius { get { return -1f; } }
	}

	public partial class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override float SphereRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}
		public override Bounds bounds { get { float r = SphereRadius; return new Bounds(worldCenter, new Vector3(r, r, r) * 2f); } }
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			// The box keeps its axes aligned with the world: scale is applied but rotation is
			// ignored. A rotated box therefore overlaps and is hit as if it were unrotated,
			// whereas Unity's box collider turns with its transform.
			get { Vector3 s = transform.lossyScale; return new Bounds(worldCenter, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z))); }
		}
	}

	public static partial class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = -5;
		static readonly HashSet<long> ignored = new HashSet<long>();
		static readonly HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		internal static void Reset() { ignored.Clear(); touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		public static void IgnoreLayerCollision(int a, int b) { IgnoreLayerCollision(a, b, true); }
		public static void IgnoreLayerCollision(int a, int b, bool ignore)
		{
			long k = Math.Min(a, b) * 64L + Math.Max(a, b);
			if (ignore) ignored.Add(k); else ignored.Remove(k);
		}
		static bool Ignored(int a, int b) { return ignored.Contains(Math.Min(a, b) * 64L + Math.Max(a, b)); }

		static List<Collider> Colliders()
		{
			return Host.ActiveObjects().SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && !c.destroyed).ToList();
		}

		internal static bool Overlap(Collider a, Collider b)
		{
			float ra = a.SphereRadius, rb = b.SphereRadius;
			if (ra >= 0 && rb >= 0) return (a.worldCenter - b.worldCenter).sqrMagnitude <= (ra + rb) * (ra + rb);
			if (ra >= 0) return SphereBox(a.worldCenter, ra, b.bounds);
			if (rb >= 0) return SphereBox(b.worldCenter, rb, a.bounds);
			Bounds x = a.bounds, y = b.bounds;
			for (int i = 0; i < 3; i++) if (Math.Abs(x.center[i] - y.center[i]) > x.extents[i] + y.extents[i]) return false;
			return true;
		}
		static bool SphereBox(Vector3 c, float r, Bounds b)
		{
			Vector3 p = c;
			for (int i = 0; i < 3; i++) p[i] = Mathf.Clamp(c[i], b.min[i], b.max[i]);
			return (p - c).sqrMagnitude <= r * r;
		}

		/// <summary>One physics step: bodies move, then trigger and collision messages are raised.</summary>
		internal static void Step(float dt)
		{
			foreach (Rigidbody r in Host.ActiveObjects().SelectMany(g => g.components).OfType<Rigidbody>().Where(r => !r.destroyed).ToList())
				r.Integrate(dt);
			List<Collider> all = Colliders();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					// Pairs where both colliders have a rigidbody are checked even when both
					// bodies are kinematic. Unity sends no collision messages between two
					// kinematic bodies.
					if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
					if (Ignored(a.gameObject.layer, b.gameObject.layer) || !Overlap(a, b)) continue;
					Tuple<Collider, Collider> pair = Tuple.Create(a, b);
					now.Add(pair);
					bool trigger = a.isTrigger || b.isTrigger;
					bool entered = !touching.Contains(pair);
					// Solid contacts raise only OnCollisionEnter. Unity also sends OnCollisionStay
					// while the colliders touch and OnCollisionExit when they part, and neither is
					// raised here.
					if (trigger) Both(a, b, entered ? "OnTriggerEnter" : "OnTriggerStay", null);
					else if (entered) Both(a, b, "OnCollisionEnter", (ra == null ? Vector3.zero : ra.velocity) - (rb == null ? Vector3.zero : rb.velocity));
				}
			foreach (Tuple<Collider, Collider> gone in touching.Where(p => !now.Contains(p)).ToList())
				if (!gone.Item1.destroyed && !gone.Item2.destroyed && gone.Item1.gameObject.activeInHierarchy && gone.Item2.gameObject.activeInHierarchy
					&& gone.Item1.enabled && gone.Item2.enabled && (gone.Item1.isTrigger || gone.Item2.isTrigger))
					Both(gone.Item1, gone.Item2, "OnTriggerExit", null);
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Both(Collider a, Collider b, string message, Vector3? relative)
		{
			Tell(a, b, message, relative);
			Tell(b, a, message, relative.HasValue ? -relative.Value : (Vector3?)null);
		}
		static void Tell(Collider self, Collider other, string message, Vector3? relative)
		{
			if (self.destroyed || other.destroyed) return;
			object arg = relative.HasValue ? (object)new Collision { collider = other, relativeVelocity = relative.Value } : other;
			List<GameObject> targets = new List<GameObject> { self.gameObject };
			Rigidbody r = self.attachedRigidbody;
			if (r != null && r.gameObject != self.gameObject) targets.Add(r.gameObject);
			foreach (GameObject go in targets)
				foreach (Component c in go.components.ToList())
					if (c is MonoBehaviour && ((Behaviour)c).enabled && go.activeInHierarchy) Messages.Call(c, message, arg, true);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, -1); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0
				&& (c.SphereRadius >= 0 ? (c.worldCenter - position).magnitude <= radius + c.SphereRadius : SphereBox(position, radius, c.bounds))).ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(origin, direction, out h, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Vector3 dir = direction.normalized;
			foreach (Collider c in Colliders())
			{
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !RayAgainst(c, origin, dir, distance, out h)) continue;
				if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
			}
			return found;
		}

		internal static bool RayAgainst(Collider c, Vector3 o, Vector3 d, float max, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float t;
			float r = c.SphereRadius;
			if (r >= 0)
			{
				Vector3 m = o - c.worldCenter;
				float b = Vector3.Dot(m, d), q = m.sqrMagnitude - r * r;
				if (q > 0 && b > 0) return false;
				float disc = b * b - q;
				if (disc < 0) return false;
				// An origin inside the sphere gives a hit at distance 0, and the box test below,
				// which starts tmin at 0, does the same. Unity's raycast does not detect a
				// collider that contains its origin.
				t = Math.Max(0f, -b - (float)Math.Sqrt(disc));
			}
			else
			{
				Bounds bb = c.bounds;
				float tmin = 0f, tmax = max;
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < bb.min[i] || o[i] > bb.max[i]) return false; continue; }
					float t1 = (bb.min[i] - o[i]) / d[i], t2 = (bb.max[i] - o[i]) / d[i];
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
					if (tmin > tmax) return false;
				}
				t = tmin;
			}
			if (t > max) return false;
			hit.point = o + d * t; hit.distance = t; hit.collider = c;
			// A box hit gets the reversed ray direction as its normal. Unity returns the normal of
			// the face struck.
			hit.normal = r >= 0 ? (hit.point - c.worldCenter).normalized : -d;
			return true;
		}
	}
}
