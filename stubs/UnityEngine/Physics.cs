// Stand-in for the Unity engine: plain physics. Colliders are world-space boxes, bodies integrate
// gravity and forces, are pushed out of colliders that have no Rigidbody, and trigger and
// collision messages are sent; there are no body-to-body contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class Rigidbody : Component
	{
		internal Vector3 pendingVelocity, pendingAngular;
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag = 0, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true;
		public RigidbodyInterpolation interpolation;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { pendingVelocity += Change(force, mode); }
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { pendingAngular += Change(torque, mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 pos, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(pos - transform.position, force), mode);
		}
		Vector3 Change(Vector3 f, ForceMode mode)
		{
			float m = Math.Max(mass, 1e-7f), dt = Time.deltaTime;
			switch (mode)
			{
				case ForceMode.Force: return f / m * dt;
				case ForceMode.Acceleration: return f * dt;
				case ForceMode.Impulse: return f / m;
				default: return f;
			}
		}
		/// <summary>
		/// MovePosition and MoveRotation set the transform at once, while Unity applies them during
		/// the next physics step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion q) { transform.rotation = q; }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
		/// <summary>
		/// WakeUp does nothing in this stub. Sleep only zeroes the two velocities and no sleep
		/// state is kept, so gravity and forces move the body again on the next Step.
		/// </summary>
		public void WakeUp() { }

		internal void Integrate(float dt)
		{
			if (isKinematic) { pendingVelocity = pendingAngular = Vector3.zero; return; }
			if (useGravity) velocity += Physics.gravity * dt;
			velocity += pendingVelocity;
			velocity *= Mathf.Clamp01(1 - drag * dt);
			transform.position += velocity * dt;
			if (!freezeRotation)
			{
				angularVelocity = (angularVelocity + pendingAngular) * Mathf.Clamp01(1 - angularDrag * dt);
				float speed = angularVelocity.magnitude;
				if (speed > 1e-6f) transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
			}
			pendingVelocity = pendingAngular = Vector3.zero;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
		/// <summary>The world box that encloses the local box under the transform.</summary>
		public virtual Bounds bounds { get { return WorldBox(Vector3.zero, Vector3.one); } }
		protected Bounds WorldBox(Vector3 center, Vector3 size)
		{
			Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
			return b;
		}
		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.isAsset; } }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds { get { return WorldBox(center, size); } }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// The sphere is treated as the box that encloses a cube of side twice the radius. A
		/// rotated sphere therefore gets a larger world box than in Unity, whose sphere bounds do
		/// not change with rotation.
		/// </summary>
		public override Bounds bounds { get { return WorldBox(center, Vector3.one * radius * 2); } }
	}
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public override Bounds bounds
		{
			get
			{
				Mesh m = sharedMesh ?? GetComponent<MeshFilter>()?.sharedMesh;
				// Contacts, triggers and raycasts use only the box of the mesh bounds, not its
				// triangles as in Unity. With no mesh found, a unit box under the transform is
				// used.
				return m == null ? WorldBox(Vector3.zero, Vector3.one) : WorldBox(m.bounds.center, m.bounds.size);
			}
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~4;
		public const int AllLayers = ~0;
		const float skin = 0.002f;
		/// <summary>A body sunk less than this into the top of a box stands on it rather than hitting its side.</summary>
		const float stepHeight = 0.1f;
		static Dictionary<(Collider, Collider), Collision> contacts = new Dictionary<(Collider, Collider), Collision>();
		static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();

		internal static void Reset() { contacts.Clear(); triggers.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.sceneObjects.ToArray())
				foreach (Component c in go.components)
					if (c is Collider col && col.Live) list.Add(col);
			return list;
		}

		internal static void Step(float dt)
		{
			List<Rigidbody> bodies = Object.FindObjectsOfType<Rigidbody>().ToList();
			foreach (Rigidbody rb in bodies) rb.Integrate(dt);

			List<Collider> all = LiveColliders();
			List<Collider> solid = all.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
			var touching = new Dictionary<(Collider, Collider), Collision>();
			foreach (Rigidbody rb in bodies)
			{
				if (rb.isKinematic || !rb.detectCollisions || rb.destroyed) continue;
				foreach (Collider own in all.Where(c => !c.isTrigger && c.attachedRigidbody == rb))
					foreach (Collider other in solid)
					{
						Collision hit = PushOut(rb, own, other);
						if (hit != null) touching[(own, other)] = hit;
					}
			}
			foreach (var pair in touching)
			{
				string msg = contacts.ContainsKey(pair.Key) ? "OnCollisionStay" : "OnCollisionEnter";
				SendCollision(pair.Key.Item1, pair.Key.Item2, pair.Value, msg);
			}
			foreach (var pair in contacts.Where(p => !touching.ContainsKey(p.Key)).ToList())
				SendCollision(pair.Key.Item1, pair.Key.Item2, pair.Value, "OnCollisionExit");
			contacts = touching;

			var overlapping = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					Rigidbody ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
					if ((ra == null && rbb == null) || (ra != null && ra == rbb)) continue;
					if (a.bounds.Intersects(b.bounds)) overlapping.Add((a, b));
				}
			foreach (var pair in overlapping)
				SendTrigger(pair, triggers.Contains(pair) || triggers.Contains((pair.Item2, pair.Item1)) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var pair in triggers.Where(p => !overlapping.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed).ToList())
				SendTrigger(pair, "OnTriggerExit");
			triggers = overlapping;
		}

		/// <summary>Moves the body out of the other box along the axis of least overlap (up when it only sank into the top); null when they do not touch.</summary>
		static Collision PushOut(Rigidbody rb, Collider own, Collider other)
		{
			Bounds a = own.bounds, b = other.bounds;
			Vector3 normal = Vector3.zero;
			float least = float.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				float up = b.max[axis] - a.min[axis], down = a.max[axis] - b.min[axis];
				if (up < -skin || down < -skin) return null;
				if (up < least) { least = up; normal = Vector3.zero; normal[axis] = 1; }
				if (down < least) { least = down; normal = Vector3.zero; normal[axis] = -1; }
			}
			float stepUp = b.max.y - a.min.y;
			if (stepUp <= stepHeight && a.center.y > b.max.y) { least = stepUp; normal = Vector3.up; }
			Vector3 relative = rb.velocity;
			if (least > 0) rb.transform.position += normal * least;
			float into = Vector3.Dot(rb.velocity, normal);
			if (into < 0) rb.velocity -= normal * into;
			Bounds moved = own.bounds;
			Vector3 point = Vector3.Max(Vector3.Max(moved.min, b.min), Vector3.Min(Vector3.Min(moved.max, b.max), moved.center));
			return new Collision
			{
				collider = other, relativeVelocity = relative,
				contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = own, otherCollider = other } }
			};
		}

		static void SendCollision(Collider own, Collider other, Collision toOwn, string msg)
		{
			ContactPoint c = toOwn.contacts[0];
			Collision toOther = new Collision
			{
				collider = own, relativeVelocity = toOwn.relativeVelocity,
				contacts = new[] { new ContactPoint { point = c.point, normal = -c.normal, thisCollider = other, otherCollider = own } }
			};
			SendTo(own, msg, toOwn, typeof(Collision));
			SendTo(other, msg, toOther, typeof(Collision));
		}

		static void SendTrigger((Collider, Collider) pair, string msg)
		{
			SendTo(pair.Item1, msg, pair.Item2, typeof(Collider));
			SendTo(pair.Item2, msg, pair.Item1, typeof(Collider));
		}

		/// <summary>To the collider's object and, when it differs, its rigidbody's object.</summary>
		static void SendTo(Collider receiver, string msg, object arg, Type argType)
		{
			if (receiver.destroyed) return;
			List<GameObject> targets = new List<GameObject> { receiver.gameObject };
			Rigidbody rb = receiver.attachedRigidbody;
			if (rb != null && rb.gameObject != receiver.gameObject) targets.Add(rb.gameObject);
			foreach (GameObject go in targets)
				foreach (Component comp in go.components.ToArray())
					if (comp is Behaviour b && b.enabled && !b.destroyed && go.activeInHierarchy) Lifecycle.Send(b, msg, arg, argType);
		}

		/// <summary>
		/// Each collider is tested as its world box. A ray that starts inside the box gives a
		/// negative entry distance and no hit.
		/// </summary>
		internal static bool Cast(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Bounds b = c.bounds;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axisHit = -1;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = ray.origin[axis], d = ray.direction[axis];
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < b.min[axis] || o > b.max[axis]) return false;
					continue;
				}
				float t1 = (b.min[axis] - o) / d, t2 = (b.max[axis] - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) { tmin = t1; axisHit = axis; }
				tmax = Math.Min(tmax, t2);
			}
			if (tmin > tmax || tmin < 0 || tmin > maxDistance || axisHit < 0) return false;
			Vector3 normal = Vector3.zero;
			normal[axisHit] = -Math.Sign(ray.direction[axisHit]);
			hit = new RaycastHit { point = ray.GetPoint(tmin), normal = normal, distance = tmin, collider = c };
			return true;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out RaycastHit _, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray, out RaycastHit _, maxDistance, layerMask);
		}
		/// <summary>The nearest live collider along the ray whose layer is in the mask.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (Cast(c, ray, maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
			}
			return found;
		}
	}
}
