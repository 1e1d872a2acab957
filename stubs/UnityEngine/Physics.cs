// Stand-in for the Unity engine's physics: Rigidbody (gravity and drag), box and sphere colliders scaled by their
// transform, OnTriggerEnter/OnCollisionEnter messages, and Physics.Raycast. A moving body stops where it touches
// a solid collider; there is no bounce, friction or rotation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float drag { get; set; }
		public float mass { get; set; } = 1;
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		internal abstract Shape World();
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Shape World()
		{
			var s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			return new Shape { box = true, c = transform.TransformPoint(center), r = transform.rotation, h = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) };
		}
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Shape World()
		{
			var s = transform.lossyScale;
			return new Shape { c = transform.TransformPoint(center), r = Quaternion.identity, rad = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))) };
		}
	}

	/// <summary>A collider in world space: an oriented box (centre c, rotation r, half size h) or a sphere (c, rad).</summary>
	internal struct Shape
	{
		public bool box;
		public Vector3 c, h;
		public Quaternion r;
		public float rad;
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	/// <summary>What OnCollisionEnter receives: the other side, and where the two touch.</summary>
	public sealed class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public Rigidbody rigidbody => collider.rigidbody;
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider ? collider.transform : null;
		public Rigidbody rigidbody => collider ? collider.rigidbody : null;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		static HashSet<long> triggers = new HashSet<long>(), touching = new HashSet<long>();

		internal static void Reset()
		{
			triggers.Clear();
			touching.Clear();
			gravity = new Vector3(0, -9.81f, 0);
		}

		/// <summary>Nearest hit along the ray on an active, enabled collider (triggers too) of a layer in the mask.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			var d = direction.normalized;
			bool any = false;
			foreach (var c in Colliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && Cast(c.World(), origin, d, out float t, out var n) && t <= maxDistance)
				{
					maxDistance = t;
					hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
					any = true;
				}
			return any;
		}

		static List<Collider> Colliders()
		{
			var list = new List<Collider>();
			foreach (var g in Engine.objects)
				if (Engine.Live(g)) list.AddRange(g.components.OfType<Collider>().Where(c => c.enabled));
			return list;
		}

		static long Key(Collider a, Collider b) => a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id;
		static bool Overlap(Collider a, Collider b) => Overlap(a.World(), b.World());

		/// <summary>One physics step: bodies move, then trigger and collision messages go to both sides.</summary>
		internal static void Step(float dt)
		{
			var bodies = Engine.objects.Where(Engine.Live).SelectMany(g => g.components.OfType<Rigidbody>()).ToList();
			var cols = bodies.Count > 0 ? Colliders() : new List<Collider>();
			var seen = new Dictionary<long, (Collider, Collider)>();
			var ending = new HashSet<long>();
			var touch = new HashSet<long>();
			var hits = new List<(Collider, Collider, Vector3, Vector3, Vector3)>();
			foreach (var b in bodies)
			{
				if (b.destroyed || !Engine.Live(b.gameObject)) continue;
				// Only colliders on the body's own object move with it, and every collider under
				// its transform is left out of others. A collider on a child object therefore
				// takes no part in this body's moves or triggers, unlike Unity, where child
				// colliders belong to the parent body.
				var own = cols.FindAll(c => ReferenceEquals(c.go, b.go));
				var others = cols.FindAll(c => !Within(c.transform, b.transform));
				void Triggers(bool end)
				{
					foreach (var o in own)
						foreach (var x in others)
							if ((o.isTrigger || x.isTrigger) && Overlap(o, x))
							{
								seen[Key(o, x)] = (o, x);
								if (end) ending.Add(Key(o, x));
							}
				}
				// Only a non-kinematic body, moved here by its velocity, can raise
				// OnCollisionEnter. In Unity a kinematic body that runs into a dynamic one also
				// reports the contact and pushes it away. Here the dynamic body already overlaps
				// before its own move, so it is neither stopped nor sent a message.
				if (!b.isKinematic) Move(b, own, others, dt, touch, hits, () => Triggers(false));
				Triggers(true);
			}
			var entered = seen.Where(p => !triggers.Contains(p.Key)).Select(p => p.Value).ToList();
			var collided = hits.Where(h => !touching.Contains(Key(h.Item1, h.Item2))).ToList();
			triggers = ending;
			touching = touch;
			// Only the Enter messages are sent; Unity also sends OnTriggerStay, OnTriggerExit,
			// OnCollisionStay and OnCollisionExit.
			foreach (var (a, x) in entered)
			{
				Send(a.gameObject, "OnTriggerEnter", x);
				Send(x.gameObject, "OnTriggerEnter", a);
			}
			foreach (var (o, x, point, normal, v) in collided)
			{
				Send(o.gameObject, "OnCollisionEnter", new Collision { collider = x, relativeVelocity = v, contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = o, otherCollider = x } } });
				Send(x.gameObject, "OnCollisionEnter", new Collision { collider = o, relativeVelocity = v, contacts = new[] { new ContactPoint { point = point, normal = -normal, thisCollider = x, otherCollider = o } } });
			}
		}

		static void Send(GameObject g, string message, object arg)
		{
			foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
				if (!b.destroyed) Engine.Call(b, message, arg);
		}

		static bool Within(Transform t, Transform root)
		{
			for (; t is not null; t = t.above) if (ReferenceEquals(t, root)) return true;
			return false;
		}

		/// <summary>Gravity and drag, then the move in steps short enough not to pass through a thin collider.</summary>
		static void Move(Rigidbody b, List<Collider> own, List<Collider> others, float dt, HashSet<long> touch,
			List<(Collider, Collider, Vector3, Vector3, Vector3)> hits, Action triggers)
		{
			var v = b.velocity;
			if (b.useGravity) v += gravity * dt;
			v *= Mathf.Clamp01(1 - b.drag * dt);
			b.velocity = v;
			float size = 1;
			foreach (var o in own)
			{
				var s = o.World();
				size = Math.Min(size, s.box ? Math.Min(s.h.x, Math.Min(s.h.y, s.h.z)) : s.rad);
			}
			var delta = v * dt;
			int n = Mathf.Clamp(Mathf.CeilToInt(delta.magnitude / Math.Max(0.01f, size * 0.5f)), 1, 1000);
			var solid = own.FindAll(o => !o.isTrigger);
			var walls = others.FindAll(x => !x.isTrigger);
			var T = b.transform;
			for (int i = 0; i < n; i++)
			{
				Vector3 from = T.position, to = from + delta / n;
				var inside = new HashSet<long>();
				foreach (var o in solid)
					foreach (var x in walls)
						if (Overlap(o, x)) inside.Add(Key(o, x));
				T.position = to;
				foreach (var o in solid)
					foreach (var x in walls)
					{
						if (inside.Contains(Key(o, x)) || !Overlap(o, x)) continue;
						Vector3 lo = from, hi = to;
						for (int k = 0; k < 16; k++)
						{
							var mid = (lo + hi) * 0.5f;
							T.position = mid;
							if (Overlap(o, x)) hi = mid; else lo = mid;
						}
						// Rest a hair (at most 1 mm) short of the touching point, as Unity keeps a contact offset.
						T.position = lo - delta.normalized * Math.Min(0.001f, (lo - from).magnitude);
						b.velocity = Vector3.zero;
						var centre = o.World().c;
						var point = Closest(x.World(), centre);
						var normal = (centre - point).normalized;
						touch.Add(Key(o, x));
						hits.Add((o, x, point, normal == Vector3.zero ? Vector3.up : normal, v));
						triggers();
						return;
					}
				triggers();
			}
		}

		static Vector3 Closest(Shape s, Vector3 p)
		{
			if (!s.box) return s.c + ((p - s.c).normalized == Vector3.zero ? Vector3.up : (p - s.c).normalized) * s.rad;
			var l = Quaternion.Inverse(s.r) * (p - s.c);
			return s.c + s.r * new Vector3(Mathf.Clamp(l.x, -s.h.x, s.h.x), Mathf.Clamp(l.y, -s.h.y, s.h.y), Mathf.Clamp(l.z, -s.h.z, s.h.z));
		}

		static bool Overlap(Shape a, Shape b)
		{
			if (!a.box && !b.box) return (a.c - b.c).sqrMagnitude <= (a.rad + b.rad) * (a.rad + b.rad);
			if (!a.box) return (Closest(b, a.c) - a.c).sqrMagnitude <= a.rad * a.rad;
			if (!b.box) return Overlap(b, a);
			// Separating axis test of two oriented boxes: the 3 + 3 face axes and their 9 cross products.
			var ax = new[] { a.r * new Vector3(1, 0, 0), a.r * Vector3.up, a.r * Vector3.forward };
			var bx = new[] { b.r * new Vector3(1, 0, 0), b.r * Vector3.up, b.r * Vector3.forward };
			var axes = ax.Concat(bx).Concat(ax.SelectMany(u => bx.Select(w => Vector3.Cross(u, w))));
			var d = b.c - a.c;
			foreach (var l in axes)
			{
				if (l.sqrMagnitude < 1e-10f) continue;
				float ra = a.h.x * Math.Abs(Vector3.Dot(ax[0], l)) + a.h.y * Math.Abs(Vector3.Dot(ax[1], l)) + a.h.z * Math.Abs(Vector3.Dot(ax[2], l));
				float rb = b.h.x * Math.Abs(Vector3.Dot(bx[0], l)) + b.h.y * Math.Abs(Vector3.Dot(bx[1], l)) + b.h.z * Math.Abs(Vector3.Dot(bx[2], l));
				if (Math.Abs(Vector3.Dot(d, l)) > ra + rb) return false;
			}
			return true;
		}

		/// <summary>Ray against a shape from outside it: distance t along the unit direction d, and the surface normal.</summary>
		static bool Cast(Shape s, Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			t = 0;
			normal = Vector3.zero;
			if (!s.box)
			{
				var m = o - s.c;
				double b = Vector3.Dot(m, d), c = (double)m.x * m.x + (double)m.y * m.y + (double)m.z * m.z - (double)s.rad * s.rad, disc = b * b - c;
				if (c < 0 || b > 0 || disc < 0) return false;
				t = (float)(-b - Math.Sqrt(disc));
				normal = (o + d * t - s.c).normalized;
				return true;
			}
			var inv = Quaternion.Inverse(s.r);
			Vector3 lo = inv * (o - s.c), ld = inv * d;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ld[i]) < 1e-9f)
				{
					if (Math.Abs(lo[i]) > s.h[i]) return false;
					continue;
				}
				float t1 = (-s.h[i] - lo[i]) / ld[i], t2 = (s.h[i] - lo[i]) / ld[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > near) { near = t1; axis = i; }
				far = Math.Min(far, t2);
			}
			if (near > far || near < 0) return false;
			t = near;
			var ln = Vector3.zero;
			ln[axis] = ld[axis] > 0 ? -1 : 1;
			normal = s.r * ln;
			return true;
		}
	}
}
