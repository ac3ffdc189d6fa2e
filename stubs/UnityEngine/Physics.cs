// Stand-in for Unity's physics, plain: sphere, capsule and box colliders (boxes axis-aligned),
// trigger and collision messages from overlaps each fixed step, Raycast, and a Rigidbody that
// moves by its velocity. No gravity and no solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Each collider is reduced to a segment with a radius, or to an axis-aligned box, and Physics
	/// pairs up the live ones each step. Touching pairs are tracked by instance ID to tell enter
	/// from stay and exit.
	/// </summary>
	public class Collider : Behaviour
	{
		public bool isTrigger;
		public Vector3 center;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		internal float Scale
		{
			get { Vector3 s = transform.lossyScale; return MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z))); }
		}

		// Spheres and capsules are a segment with a radius around it.
		internal virtual void Segment(out Vector3 a, out Vector3 b, out float r)
		{
			a = b = transform.TransformPoint(center);
			r = 0;
		}

		internal virtual void Bounds(out Vector3 min, out Vector3 max)
		{
			Segment(out Vector3 a, out Vector3 b, out float r);
			min = Vector3.Min(a, b) - Vector3.one * r;
			max = Vector3.Max(a, b) + Vector3.one * r;
		}

		internal virtual float Distance(Vector3 point)
		{
			Segment(out Vector3 a, out Vector3 b, out float r);
			Vector3 ab = b - a;
			float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(point - a, ab) / ab.sqrMagnitude) : 0;
			return Vector3.Distance(point, a + ab * t) - r;
		}

		// Distance along the ray to the surface: exact for spheres, the bounds for other shapes.
		internal virtual float RayDistance(Ray ray)
		{
			Bounds(out Vector3 min, out Vector3 max);
			float near = 0, far = float.PositiveInfinity;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (MathF.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return float.PositiveInfinity;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = MathF.Max(near, MathF.Min(t1, t2));
				far = MathF.Min(far, MathF.Max(t1, t2));
			}
			return near <= far ? near : float.PositiveInfinity;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override void Segment(out Vector3 a, out Vector3 b, out float r)
		{
			a = b = transform.TransformPoint(center);
			r = radius * Scale;
		}

		internal override float RayDistance(Ray ray)
		{
			Segment(out Vector3 c, out _, out float r);
			float along = Vector3.Dot(c - ray.origin, ray.direction);
			float off = (ray.origin + ray.direction * along - c).sqrMagnitude;
			return along < 0 || off > r * r ? float.PositiveInfinity : along - MathF.Sqrt(r * r - off);
		}
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f, height = 2;
		// 0, 1 and 2 are the local X, Y and Z axes.
		public int direction = 1;

		internal override void Segment(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 axis = transform.rotation * (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward);
			axis = axis * (MathF.Max(0, height / 2 - radius) * Scale);
			a = c - axis;
			b = c + axis;
			r = radius * Scale;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
			Vector3 half = new Vector3(MathF.Abs(size.x * s.x), MathF.Abs(size.y * s.y), MathF.Abs(size.z * s.z)) / 2;
			min = c - half;
			max = c + half;
		}

		internal override float Distance(Vector3 point)
		{
			Bounds(out Vector3 min, out Vector3 max);
			return Vector3.Distance(point, Vector3.Max(min, Vector3.Min(point, max)));
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true, isKinematic;
		public float mass = 1;

		public void MovePosition(Vector3 position) { transform.position = position; }
		/// <summary>
		/// Unity's default ForceMode.Force scales by the fixed time step; here the whole force/mass
		/// goes into velocity at once, as ForceMode.Impulse would.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force / mass; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Vector3 impulse { get; internal set; }
	}

	public static class Physics
	{
		static Dictionary<(int, int), (Collider, Collider, bool)> touching = new Dictionary<(int, int), (Collider, Collider, bool)>();

		static List<Collider> Live()
		{
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToList();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			hitInfo = new RaycastHit();
			float best = maxDistance;
			foreach (var c in Live())
			{
				// Triggers are always skipped, while Unity's raycasts hit them unless
				// queriesHitTriggers is off.
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0 || c.Distance(ray.origin) <= 0) continue;
				float d = c.RayDistance(ray);
				if (d <= best)
				{
					best = d;
					hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, distance = d, collider = c };
				}
			}
			return hitInfo.collider != null;
		}

		static bool Overlap(Collider p, Collider q)
		{
			if (p is BoxCollider && q is BoxCollider) return true;
			if (p is BoxCollider) (p, q) = (q, p);
			p.Segment(out Vector3 a, out Vector3 b, out float r);
			for (int i = 0; i <= 8; i++)
				if (q.Distance(Vector3.Lerp(a, b, i / 8f)) <= r) return true;
			return false;
		}

		// One fixed step: bodies move by their velocity, then overlaps that begin, go on and end
		// send OnTriggerEnter, Stay and Exit (one side a trigger) or OnCollisionEnter (one side with
		// a Rigidbody) to both objects.
		internal static void Step(float dt)
		{
			foreach (var rb in GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList())
				if (!rb.isKinematic && rb.velocity != Vector3.zero) rb.transform.position += rb.velocity * dt;

			List<Collider> cols = Live();
			var bodies = cols.Select(c => c.attachedRigidbody).ToList();
			var bounds = cols.Select(c => { c.Bounds(out Vector3 min, out Vector3 max); return (min, max); }).ToList();
			var now = new Dictionary<(int, int), (Collider, Collider, bool)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider p = cols[i], q = cols[j];
					bool trigger = p.isTrigger || q.isTrigger;
					// Unlike Unity, two triggers, or a trigger and a collider with no Rigidbody on
					// either side, still get trigger messages.
					if (p.gameObject == q.gameObject || (bodies[i] != null && bodies[i] == bodies[j]) || (!trigger && bodies[i] == null && bodies[j] == null)) continue;
					if (bounds[i].max.x < bounds[j].min.x || bounds[j].max.x < bounds[i].min.x || bounds[i].max.y < bounds[j].min.y ||
						bounds[j].max.y < bounds[i].min.y || bounds[i].max.z < bounds[j].min.z || bounds[j].max.z < bounds[i].min.z || !Overlap(p, q)) continue;
					var key = (p.GetInstanceID(), q.GetInstanceID());
					bool was = touching.ContainsKey(key);
					now[key] = (p, q, trigger);
					if (trigger) Send(p, q, was ? "OnTriggerStay" : "OnTriggerEnter", q, p);
					else if (!was) Send(p, q, "OnCollisionEnter", new Collision { collider = q }, new Collision { collider = p });
				}
			foreach (var pair in touching)
			{
				(Collider p, Collider q, bool trigger) = pair.Value;
				// Unity sends no exit when a collider is destroyed or its object deactivated.
				if (trigger && !now.ContainsKey(pair.Key) && cols.Contains(p) && cols.Contains(q)) Send(p, q, "OnTriggerExit", q, p);
			}
			touching = now;
		}

		static void Send(Collider p, Collider q, string message, object to_p, object to_q)
		{
			foreach (var mb in p.gameObject.components.OfType<MonoBehaviour>().ToArray()) mb.Send(message, to_p);
			foreach (var mb in q.gameObject.components.OfType<MonoBehaviour>().ToArray()) mb.Send(message, to_q);
		}

		// A collider switched off leaves the physics scene: switched on again, it touches anew.
		internal static void Forget(Component c)
		{
			foreach (var key in touching.Where(t => t.Value.Item1.gameObject == c.gameObject || t.Value.Item2.gameObject == c.gameObject).Select(t => t.Key).ToList())
				touching.Remove(key);
		}

		internal static void Reset() { touching.Clear(); }
	}
}
