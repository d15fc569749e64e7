// Stand-in for the Unity engine: rigidbodies, colliders and Physics2D.Linecast. There is no
// solver: bodies keep the velocities the scripts give them, and contacts reach the scripts as
// the OnCollisionEnter2D, OnCollisionStay2D and OnTriggerEnter2D messages the host side sends.
using System;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public bool isKinematic;
		public bool fixedAngle;
		public float mass = 1;

		// A force acts for one physics step.
		public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }
		public void AddTorque(float torque) { angularVelocity += torque / mass * Time.fixedDeltaTime; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
	}

	public class BoxCollider : Component { }

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		// Where the segment from a to b first meets the shape, as a fraction of its length.
		internal virtual bool Intersect(Vector2 a, Vector2 b, out float fraction)
		{
			return Box(a, b, Vector2.one, out fraction);
		}

		protected Vector2 worldCenter
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
			}
		}

		protected bool Box(Vector2 a, Vector2 b, Vector2 size, out float fraction)
		{
			Vector3 s = transform.lossyScale;
			Vector2 half = new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
			Vector2 c = worldCenter;
			float tMin = 0, tMax = 1;
			fraction = 0;
			for (int i = 0; i < 2; i++)
			{
				float start = a[i], dir = b[i] - a[i], lo = c[i] - half[i], hi = c[i] + half[i];
				if (Math.Abs(dir) < 1e-9f)
				{
					if (start < lo || start > hi) return false;
					continue;
				}
				float t1 = (lo - start) / dir, t2 = (hi - start) / dir;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			fraction = tMin;
			return true;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override bool Intersect(Vector2 a, Vector2 b, out float fraction) { return Box(a, b, size, out fraction); }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override bool Intersect(Vector2 a, Vector2 b, out float fraction)
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			Vector2 d = b - a, f = a - worldCenter;
			fraction = 0;
			float c = f.x * f.x + f.y * f.y - r * r;
			if (c <= 0) return true;
			float qa = d.x * d.x + d.y * d.y, qb = 2 * (f.x * d.x + f.y * d.y);
			float disc = qb * qb - 4 * qa * c;
			if (qa < 1e-12f || disc < 0) return false;
			float t = (-qb - (float)Math.Sqrt(disc)) / (2 * qa);
			if (t < 0 || t > 1) return false;
			fraction = t;
			return true;
		}
	}

	// Tested as the unit box of its transform.
	public class PolygonCollider2D : Collider2D { }

	public class Collision2D
	{
		public readonly GameObject gameObject;

		public Collision2D(GameObject other) { gameObject = other; }

		public Transform transform { get { return gameObject.transform; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;

		public Transform transform { get { return collider == null ? null : collider.transform; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		// The nearest enabled collider of an active object on the mask's layers that the segment
		// meets; a start inside a collider hits it at once.
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D best = new RaycastHit2D();
			float bestFraction = float.MaxValue;
			foreach (Object o in Engine.FindAll(typeof(Collider2D)))
			{
				Collider2D c = (Collider2D)o;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float fraction;
				if (c.Intersect(start, end, out fraction) && fraction < bestFraction)
				{
					bestFraction = fraction;
					best = new RaycastHit2D { collider = c };
				}
			}
			return best;
		}
	}
}
