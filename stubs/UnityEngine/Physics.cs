// Stand-in for the game engine (written from the game's callers): plain linear physics, sphere and
// axis-aligned box colliders, sphere casts and collision-enter messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1 }
	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1, drag;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		public Vector3 inertiaTensor = Vector3.one;   // held only: no spin here
		[NonSerialized] Vector3 force, impulse;
		[NonSerialized] internal HashSet<Collider> touching = new HashSet<Collider>(ReferenceEqualityComparer.Instance);

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Impulse) impulse += f; else force += f;
		}
		// Linear only: the force acts as if at the centre.
		public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(f, mode); }

		internal void Integrate(float dt)
		{
			Vector3 f = force, j = impulse;
			force = impulse = Vector3.zero;
			if (constraints == RigidbodyConstraints.FreezeAll) { velocity = Vector3.zero; return; }
			ConstantForce cf = go.GetComponent<ConstantForce>();
			if (cf != null && cf.enabled) f += cf.force;
			float m = mass > 0 ? mass : 1e-7f;
			velocity += (f / m + (useGravity ? Physics.gravity : Vector3.zero)) * dt + j / m;
			velocity *= Mathf.Clamp01(1 - drag * dt);
			transform.position += velocity * dt;
		}
	}

	// Added to the rigidbody's forces at each physics step.
	public class ConstantForce : Behaviour
	{
		public Vector3 force;
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		internal bool Intersects(Bounds b)
		{
			Vector3 a0 = min, a1 = max, b0 = b.min, b1 = b.max;
			return a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y && a0.z <= b1.z && b0.z <= a1.z;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		// Axis-aligned, in world space: position + center, scaled by lossyScale (rotation ignored).
		public Bounds bounds { get { return GetBounds(); } }
		internal virtual Bounds GetBounds() { return new Bounds(transform.position, Vector3.zero); }
		internal Vector3 WorldCenter(Vector3 center) { return transform.position + Vector3.Scale(center, transform.lossyScale); }
		// Closest point of the solid shape to p (p itself when inside).
		internal virtual Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 a = bounds.min, b = bounds.max;
			return new Vector3(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y), Mathf.Clamp(p.z, a.z, b.z));
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;
		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
		internal override Bounds GetBounds() { float d = 2 * WorldRadius; return new Bounds(WorldCenter(center), new Vector3(d, d, d)); }
		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 c = WorldCenter(center), d = p - c;
			float r = WorldRadius;
			return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
		internal override Bounds GetBounds()
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(WorldCenter(center), Vector3.Scale(size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
		}
	}

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D { }

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics
	{
		internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

		static bool Live(Collider c, int layerMask)
		{
			return c.enabled && !c.destroyed && c.go.activeInHierarchy && (layerMask & (1 << c.go.layer)) != 0;
		}

		// Sweeps a sphere from origin along direction; hits every enabled collider of an active object
		// on the mask's layers, nearest first, but none the sphere already overlaps at the origin.
		// point: the collider's point touched by the sphere.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (maxDistance <= 0 || dir.sqrMagnitude == 0) return hits.ToArray();
			foreach (Component comp in Host.components.ToArray())
			{
				if (!(comp is Collider col) || !Live(col, layerMask)) continue;
				// Gap between the moving sphere and the solid: convex along the sweep.
				Func<float, float> gap = t => (col.ClosestPoint(origin + dir * t) - (origin + dir * t)).magnitude - radius;
				if (gap(0) <= 0) continue;
				float lo = 0, hi = maxDistance;
				for (int i = 0; i < 60; i++)
				{
					float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
					if (gap(m1) < gap(m2)) hi = m2; else lo = m1;
				}
				float tMin = gap(maxDistance) <= 0 ? maxDistance : (lo + hi) / 2;
				if (gap(tMin) > 0) continue;
				float a = 0, b = tMin;
				for (int i = 0; i < 50; i++)
				{
					float m = (a + b) / 2;
					if (gap(m) <= 0) b = m; else a = m;
				}
				hits.Add(new RaycastHit { collider = col, point = col.ClosestPoint(origin + dir * b), distance = b });
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		static bool Overlap(Collider a, Collider b)
		{
			if (a is SphereCollider sa) return Touches(b, sa);
			if (b is SphereCollider sb) return Touches(a, sb);
			return a.bounds.Intersects(b.bounds);
		}
		static bool Touches(Collider c, SphereCollider s)
		{
			Vector3 sc = s.WorldCenter(s.center);
			float r = s.WorldRadius;
			return (c.ClosestPoint(sc) - sc).sqrMagnitude <= r * r;
		}

		// One step: integrate the rigidbodies, then OnCollisionEnter(Collision) to a rigidbody's object
		// for each non-trigger collider its own colliders start to overlap.
		internal static void Step(float dt)
		{
			Component[] all = Host.components.ToArray();
			foreach (Component c in all)
				if (c is Rigidbody rb && !rb.destroyed && rb.go.activeInHierarchy) rb.Integrate(dt);
			foreach (Component c in all)
			{
				if (!(c is Rigidbody rb) || rb.destroyed || !rb.go.activeInHierarchy) continue;
				HashSet<Collider> now = new HashSet<Collider>(ReferenceEqualityComparer.Instance);
				foreach (Component mine in rb.go.comps.ToArray())
					if (mine is Collider a && a.enabled && !a.isTrigger)
						foreach (Component other in all)
							if (other is Collider b && b.go != rb.go && !b.isTrigger && Live(b, -1) && Overlap(a, b)) now.Add(b);
				HashSet<Collider> before = rb.touching;
				rb.touching = now;
				foreach (Collider b in now)
					if (!before.Contains(b) && !rb.destroyed && rb.go.activeInHierarchy)
						rb.go.SendMessage("OnCollisionEnter", new Collision { collider = b }, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
