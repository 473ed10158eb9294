// Stand-in for Unity's engine (UnityEngine): plain 2D physics. Bodies move by velocity each fixed step (no solver); overlapping
// collider pairs raise OnTrigger*2D / OnCollision*2D on both objects; ray, circle and point queries over the same colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float gravityScale = 1f;
		public bool isKinematic;
		public bool fixedAngle;
		public bool freezeRotation;
		private Vector2 force;
		private float torque;

		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation { get { return transform.eulerAngles.z; } set { transform.eulerAngles = new Vector3(0f, 0f, value); } }

		public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
		public void AddForce(Vector2 f, ForceMode2D mode)
		{
			if (isKinematic)
				return;
			if (mode == ForceMode2D.Impulse)
				velocity += f / Mathf.Max(mass, 0.0001f);
			else
				force += f;
		}
		public void AddTorque(float t) { if (!isKinematic) torque += t; }

		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				float m = Mathf.Max(mass, 0.0001f);
				velocity += (force / m + Physics2D.gravity * gravityScale) * dt;
				velocity *= 1f / (1f + drag * dt);
				if (!fixedAngle && !freezeRotation)
				{
					angularVelocity += torque / m * dt * Mathf.Rad2Deg;
					angularVelocity *= 1f / (1f + angularDrag * dt);
				}
			}
			force = Vector2.zero;
			torque = 0f;
			if (velocity != Vector2.zero)
				transform.position += (Vector3)(velocity * dt);
			if (angularVelocity != 0f && !fixedAngle && !freezeRotation)
				transform.Rotate(0f, 0f, angularVelocity * dt);
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }
		public Bounds bounds { get { Vector2 c = Center; Vector2 e = Extents; return new Bounds(c, new Vector3(e.x * 2f, e.y * 2f, 0f)); } }

		internal Vector2 Center { get { return transform.TransformPoint(offset); } }
		internal virtual Vector2 Extents { get { return Vector2.zero; } }
		internal virtual bool Contains(Vector2 p) { return false; }
		/// <summary>Closest point of the shape to p (p itself when inside).</summary>
		internal virtual Vector2 Closest(Vector2 p) { return Center; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
		internal override Vector2 Extents { get { return new Vector2(WorldRadius, WorldRadius); } }
		internal override bool Contains(Vector2 p) { return (p - Center).sqrMagnitude <= WorldRadius * WorldRadius; }
		internal override Vector2 Closest(Vector2 p)
		{
			Vector2 d = p - Center;
			return d.magnitude <= WorldRadius ? p : Center + d.normalized * WorldRadius;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal Vector2 HalfSize { get { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2f; } }
		internal Vector2 AxisX { get { return ((Vector2)transform.right).normalized; } }
		internal Vector2 AxisY { get { return ((Vector2)transform.up).normalized; } }
		internal override Vector2 Extents
		{
			get
			{
				Vector2 h = HalfSize, ax = AxisX, ay = AxisY;
				return new Vector2(Mathf.Abs(ax.x) * h.x + Mathf.Abs(ay.x) * h.y, Mathf.Abs(ax.y) * h.x + Mathf.Abs(ay.y) * h.y);
			}
		}
		internal override bool Contains(Vector2 p)
		{
			Vector2 d = p - Center, h = HalfSize;
			return Mathf.Abs(Vector2.Dot(d, AxisX)) <= h.x && Mathf.Abs(Vector2.Dot(d, AxisY)) <= h.y;
		}
		internal override Vector2 Closest(Vector2 p)
		{
			Vector2 d = p - Center, h = HalfSize, ax = AxisX, ay = AxisY;
			float u = Mathf.Clamp(Vector2.Dot(d, ax), -h.x, h.x), v = Mathf.Clamp(Vector2.Dot(d, ay), -h.y, h.y);
			return Center + ax * u + ay * v;
		}
	}

	/// <summary>Treated as the box around its points.</summary>
	public class PolygonCollider2D : BoxCollider2D
	{
		private Vector2[] pts = new Vector2[0];

		public Vector2[] points
		{
			get { return pts; }
			set
			{
				pts = value ?? new Vector2[0];
				if (pts.Length == 0)
					return;
				Vector2 min = pts[0], max = pts[0];
				foreach (Vector2 p in pts)
				{
					min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
					max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
				}
				size = max - min;
				offset = (min + max) / 2f;
			}
		}
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size / 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Contains(Vector3 p) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
		public Vector2 normal;
		public Collider2D collider;
		public Collider2D otherCollider;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Collider2D otherCollider;
		public Rigidbody2D rigidbody;
		public Rigidbody2D otherRigidbody;
		public Vector2 relativeVelocity;
		public ContactPoint2D[] contacts;

		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public struct RaycastHit2D
	{
		public Vector2 point;
		public Vector2 normal;
		public float distance;
		public float fraction;
		public Collider2D collider;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		public const int DefaultRaycastLayers = -5;
		private static readonly Dictionary<long, bool> contacts = new Dictionary<long, bool>();
		private static readonly Dictionary<long, KeyValuePair<Collider2D, Collider2D>> pairs = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();

		internal static void ResetAll()
		{
			contacts.Clear();
			pairs.Clear();
			gravity = new Vector2(0f, -9.81f);
		}

		private static List<Collider2D> Live()
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (Component c in Engine.components)
			{
				Collider2D col = c as Collider2D;
				if (col != null && col.enabled && !col.gameObject.isAsset && col.gameObject.activeInHierarchy)
					list.Add(col);
			}
			return list;
		}

		internal static void Step(float dt)
		{
			foreach (Component c in Engine.components.ToArray())
			{
				Rigidbody2D body = c as Rigidbody2D;
				if (body != null && Object.Alive(body) && !body.gameObject.isAsset && body.gameObject.activeInHierarchy)
					body.Integrate(dt);
			}
			List<Collider2D> cols = Live();
			int n = cols.Count;
			Rigidbody2D[] bodies = new Rigidbody2D[n];
			Vector2[] centers = new Vector2[n], extents = new Vector2[n];
			for (int i = 0; i < n; i++)
			{
				bodies[i] = cols[i].attachedRigidbody;
				centers[i] = cols[i].Center;
				extents[i] = cols[i].Extents;
			}
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Collider2D a = cols[i], b = cols[j];
					Rigidbody2D ra = bodies[i], rb = bodies[j];
					if ((object)ra == null && (object)rb == null || (object)ra == rb)
						continue;
					if (Mathf.Abs(centers[i].x - centers[j].x) > extents[i].x + extents[j].x || Mathf.Abs(centers[i].y - centers[j].y) > extents[i].y + extents[j].y)
						continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !(ra != null && !ra.isKinematic || rb != null && !rb.isKinematic))
						continue;
					if (!Playing(a) || !Playing(b) || !Overlap(a, b))
						continue;
					long key = Key(a, b);
					now.Add(key);
					pairs[key] = new KeyValuePair<Collider2D, Collider2D>(a, b);
					string phase = contacts.ContainsKey(key) ? "Stay" : "Enter";
					contacts[key] = trigger;
					Notify(a, b, trigger, phase);
				}
			foreach (long key in new List<long>(contacts.Keys))
				if (!now.Contains(key))
					EndContact(key);
		}

		private static void EndContact(long key)
		{
			bool trigger = contacts[key];
			KeyValuePair<Collider2D, Collider2D> p = pairs[key];
			contacts.Remove(key);
			pairs.Remove(key);
			if (p.Key.gameObject != null && p.Value.gameObject != null && !p.Key.gameObject.destroyed && !p.Value.gameObject.destroyed)
				Notify(p.Key, p.Value, trigger, "Exit");
		}

		/// <summary>A collider left play (deactivated, disabled or destroyed): its contacts end.</summary>
		internal static void ActiveChanged(GameObject go)
		{
			foreach (KeyValuePair<long, KeyValuePair<Collider2D, Collider2D>> p in new List<KeyValuePair<long, KeyValuePair<Collider2D, Collider2D>>>(pairs))
			{
				Collider2D a = p.Value.Key, b = p.Value.Value;
				if (!Playing(a) || !Playing(b))
				{
					bool trigger = contacts[p.Key];
					contacts.Remove(p.Key);
					pairs.Remove(p.Key);
					if (Playing(a))
						Send(a, b, trigger, "Exit");
					if (Playing(b))
						Send(b, a, trigger, "Exit");
				}
			}
		}

		private static bool Playing(Collider2D c) { return Object.Alive(c) && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy; }

		private static long Key(Collider2D a, Collider2D b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) | y : (y << 32) | x;
		}

		private static void Notify(Collider2D a, Collider2D b, bool trigger, string phase)
		{
			Send(a, b, trigger, phase);
			if (Playing(a) && Playing(b))
				Send(b, a, trigger, phase);
		}

		private static void Send(Collider2D self, Collider2D other, bool trigger, string phase)
		{
			object arg;
			if (trigger)
				arg = other;
			else
			{
				Vector2 point = other.Closest(self.Center);
				Vector2 normal = (self.Center - other.Center).normalized;
				Rigidbody2D mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
				arg = new Collision2D
				{
					collider = other,
					otherCollider = self,
					rigidbody = theirs,
					otherRigidbody = mine,
					relativeVelocity = (theirs != null ? theirs.velocity : Vector2.zero) - (mine != null ? mine.velocity : Vector2.zero),
					contacts = new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } }
				};
			}
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
			GameObject target = self.gameObject;
			Engine.Message(target, message, arg);
			Rigidbody2D body = self.attachedRigidbody;
			if (body != null && body.gameObject != target && Playing(self))
				Engine.Message(body.gameObject, message, arg);
		}

		private static bool Overlap(Collider2D a, Collider2D b)
		{
			Vector2 ca = a.Center, cb = b.Center, ea = a.Extents, eb = b.Extents;
			if (Mathf.Abs(ca.x - cb.x) > ea.x + eb.x || Mathf.Abs(ca.y - cb.y) > ea.y + eb.y)
				return false;
			if (a is CircleCollider2D && b is CircleCollider2D)
			{
				float r = ((CircleCollider2D)a).WorldRadius + ((CircleCollider2D)b).WorldRadius;
				return (ca - cb).sqrMagnitude <= r * r;
			}
			if (a is CircleCollider2D || b is CircleCollider2D)
			{
				CircleCollider2D c = (a as CircleCollider2D) ?? (CircleCollider2D)b;
				Collider2D box = c == a ? b : a;
				return (box.Closest(c.Center) - c.Center).sqrMagnitude <= c.WorldRadius * c.WorldRadius;
			}
			return BoxesOverlap((BoxCollider2D)a, (BoxCollider2D)b);
		}

		private static bool BoxesOverlap(BoxCollider2D a, BoxCollider2D b)
		{
			Vector2[] axes = { a.AxisX, a.AxisY, b.AxisX, b.AxisY };
			Vector2 d = b.Center - a.Center;
			foreach (Vector2 ax in axes)
			{
				float ra = Mathf.Abs(Vector2.Dot(a.AxisX, ax)) * a.HalfSize.x + Mathf.Abs(Vector2.Dot(a.AxisY, ax)) * a.HalfSize.y;
				float rb = Mathf.Abs(Vector2.Dot(b.AxisX, ax)) * b.HalfSize.x + Mathf.Abs(Vector2.Dot(b.AxisY, ax)) * b.HalfSize.y;
				if (Mathf.Abs(Vector2.Dot(d, ax)) > ra + rb)
					return false;
			}
			return true;
		}

		private static bool InMask(Collider2D c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			Vector2 dir = direction.normalized;
			float max = float.IsInfinity(distance) ? 10000f : distance;
			const float step = 0.02f;
			List<Collider2D> cols = Live().FindAll(c => InMask(c, layerMask));
			for (float t = 0f; t <= max; t += step)
			{
				Vector2 p = origin + dir * t;
				foreach (Collider2D c in cols)
					if (c.Contains(p))
						return new RaycastHit2D { point = p, normal = (p - c.Center).normalized, distance = t, fraction = max > 0f ? t / max : 0f, collider = c };
				if (cols.Count == 0)
					break;
			}
			return new RaycastHit2D();
		}

		/// <summary>2D hit of a camera ray: the collider under the ray's x/y.</summary>
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			Vector2 p = ray.origin;
			foreach (Collider2D c in Live())
				if (InMask(c, layerMask) && c.Contains(p))
					return new RaycastHit2D { point = p, collider = c, distance = 0f };
			return new RaycastHit2D();
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider2D c in Live())
				if (InMask(c, layerMask) && (c.Closest(point) - point).sqrMagnitude <= radius * radius)
					return c;
			return null;
		}
	}
}
