// Part of a stand-in for the Unity engine (UnityEngine): own code written from the game's calls, not Unity's.
// A minimal physics step: bodies move by their velocity; spheres bounce off boxes and spheres and report
// collision and trigger messages. Joints are plain state.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { VelocityChange = 2 }

	[System.Flags]
	public enum RigidbodyConstraints
	{
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true;
		public float mass = 1f, angularDrag = 0.05f;
		public RigidbodyConstraints constraints;

		// A velocity change (the only mode there is), as for a unit inertia.
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity += transform.rotation * torque; }

		internal void Integrate(float dt)
		{
			if (useGravity) velocity += Physics.gravity * dt;
			angularVelocity *= Mathf.Max(0f, 1f - angularDrag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0f;
			if (velocity.sqrMagnitude > 0f) transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;

		// The Rigidbody on this object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb) return rb;
				}
				return null;
			}
		}
		// World-space axis-aligned bounds.
		public Bounds bounds { get { return WorldBounds(); } }
		internal virtual Bounds WorldBounds() { return new Bounds(transform.TransformPoint(center), Vector3.zero); }
		internal bool Live { get { return this && enabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		// Half size along each of the box's own (rotated) axes, in world units.
		internal Vector3 WorldHalf
		{
			get { Vector3 s = transform.lossyScale; return new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f; }
		}
		internal override Bounds WorldBounds()
		{
			Quaternion r = transform.rotation;
			Vector3 h = WorldHalf, ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
			Vector3 e = new Vector3(
				Mathf.Abs(ax.x) * h.x + Mathf.Abs(ay.x) * h.y + Mathf.Abs(az.x) * h.z,
				Mathf.Abs(ax.y) * h.x + Mathf.Abs(ay.y) * h.y + Mathf.Abs(az.y) * h.z,
				Mathf.Abs(ax.z) * h.x + Mathf.Abs(ay.z) * h.y + Mathf.Abs(az.z) * h.z);
			return new Bounds(transform.TransformPoint(center), e * 2f);
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
		}
		internal override Bounds WorldBounds()
		{
			float d = WorldRadius * 2f;
			return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
		}
	}

	// Plain state: the wheel reports a pose at its centre, turned by steerAngle.
	public class WheelCollider : Collider
	{
		public float steerAngle;

		public void GetWorldPose(out Vector3 pos, out Quaternion quat)
		{
			pos = transform.TransformPoint(center);
			quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
		}
	}

	public struct ContactPoint
	{
		public Vector3 normal;
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts;
		// The object of the other body, or of its collider when it has none.
		public GameObject gameObject { get { return rigidbody ? rigidbody.gameObject : collider ? collider.gameObject : null; } }
	}

	public struct LayerMask
	{
		public static int NameToLayer(string name) { return System.Array.IndexOf(Host.layerNames, name); }
		public static int GetMask(params string[] names)
		{
			int m = 0;
			foreach (string n in names)
			{
				int l = NameToLayer(n);
				if (l >= 0) m |= 1 << l;
			}
			return m;
		}
	}

	public struct JointSpring { public float spring, damper; }
	public struct JointLimits { public float min, max; }

	// Plain state. A body held by a joint with a connected body is not moved by the physics step.
	public class HingeJoint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 axis = Vector3.right;
		public bool useSpring, useLimits;
		public JointSpring spring;
		public JointLimits limits;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		// Bodies meeting slower than this along the normal do not bounce: they stay in contact.
		public static float bounceThreshold = 2f;
		// Distance at which resting spheres still count as touching.
		const float ContactOffset = 0.001f;
		// Touching pairs of the last step: first collider is the sphere tested; value: was a trigger pair.
		static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

		// Forgets touching pairs and settings (and the audio listener's state); for the host's reset.
		internal static void HostReset()
		{
			AudioListener.pause = false;
			gravity = new Vector3(0f, -9.81f, 0f);
			bounceThreshold = 2f;
			touching.Clear();
		}

		static bool Dynamic(Rigidbody rb) { return rb && !rb.isKinematic; }

		// One fixed step: move the bodies, then resolve and report sphere contacts.
		public static void Simulate(float step)
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (!rb || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
				HingeJoint joint = rb.GetComponent<HingeJoint>();
				if (joint && joint.connectedBody) { rb.velocity = rb.angularVelocity = Vector3.zero; continue; }
				rb.Integrate(step);
			}

			List<Collider> all = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c.Live && (c is BoxCollider || c is SphereCollider)) all.Add(c);
			}
			var now = new Dictionary<(Collider, Collider), bool>();
			foreach (Collider c in all)
			{
				SphereCollider s = c as SphereCollider;
				Rigidbody srb = s ? s.attachedRigidbody : null;
				if (!srb) continue;
				foreach (Collider o in all)
				{
					if (o == s || !s.Live || !o.Live) continue;
					Rigidbody orb = o.attachedRigidbody;
					if (orb == srb) continue;
					bool trigger = s.isTrigger || o.isTrigger;
					// Contacts need a moving body; a sphere pair of two bodies is handled once.
					if (!trigger && !Dynamic(srb)) continue;
					if (o is SphereCollider && orb && (trigger || Dynamic(orb)) && (now.ContainsKey((o, s)) || touching.ContainsKey((o, s)))) continue;
					Vector3 normal;
					float depth;
					if (!Overlap(s, o, out normal, out depth)) continue;
					now[(s, o)] = trigger;
					bool first = !touching.ContainsKey((s, o));
					if (trigger)
					{
						if (first) SendBoth(s, o, "OnTriggerEnter", o, s);
						else SendBoth(s, o, "OnTriggerStay", o, s);
						continue;
					}
					Resolve(srb, Dynamic(orb) && o is SphereCollider ? orb : null, normal, depth);
					string msg = first ? "OnCollisionEnter" : "OnCollisionStay";
					SendTo(s, msg, MakeCollision(o, orb, normal));
					SendTo(o, msg, MakeCollision(s, srb, -normal));
				}
			}
			foreach (var pair in touching)
			{
				if (now.ContainsKey(pair.Key) || !pair.Key.Item1.Live || !pair.Key.Item2.Live) continue;
				Collider a = pair.Key.Item1, b = pair.Key.Item2;
				if (pair.Value) SendBoth(a, b, "OnTriggerExit", b, a);
				else
				{
					SendTo(a, "OnCollisionExit", MakeCollision(b, b.attachedRigidbody, Vector3.zero));
					SendTo(b, "OnCollisionExit", MakeCollision(a, a.attachedRigidbody, Vector3.zero));
				}
			}
			touching = now;
		}

		// Sphere against a box or sphere; normal points from o towards the sphere, depth > -ContactOffset when touching.
		static bool Overlap(SphereCollider s, Collider o, out Vector3 normal, out float depth)
		{
			Vector3 c = s.transform.TransformPoint(s.center);
			float r = s.WorldRadius;
			if (o is SphereCollider os)
			{
				Vector3 oc = os.transform.TransformPoint(os.center), d = c - oc;
				float dist = d.magnitude;
				normal = dist > 1e-6f ? d / dist : Vector3.up;
				depth = r + os.WorldRadius - dist;
			}
			else
			{
				BoxCollider b = (BoxCollider)o;
				Quaternion rot = b.transform.rotation;
				Vector3 h = b.WorldHalf, bc = b.transform.TransformPoint(b.center);
				Vector3 local = Quaternion.Inverse(rot) * (c - bc);
				Vector3 q = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
				Vector3 d = local - q;
				float dist = d.magnitude;
				Vector3 n;
				if (dist > 1e-6f)
				{
					n = d / dist;
					depth = r - dist;
				}
				else
				{
					// Centre inside: leave through the nearest face.
					int axis = 0;
					float best = float.MaxValue;
					for (int i = 0; i < 3; i++)
					{
						float gap = h[i] - Mathf.Abs(local[i]);
						if (gap < best) { best = gap; axis = i; }
					}
					n = Vector3.zero;
					n[axis] = local[axis] >= 0f ? 1f : -1f;
					depth = r + best;
				}
				normal = rot * n;
			}
			return depth > -ContactOffset;
		}

		// Pushes the sphere's body out and reflects the approaching part of the velocity (elastic, no friction;
		// below bounceThreshold against a still collider it is only stopped, so a rolling ball keeps its contact);
		// against another moving sphere both share the push and exchange momentum along the normal.
		static void Resolve(Rigidbody a, Rigidbody b, Vector3 n, float depth)
		{
			float ma = a.mass, mb = b ? b.mass : 0f, share = b ? mb / (ma + mb) : 1f;
			if (depth > 0f)
			{
				a.transform.position += n * (depth * share);
				if (b) b.transform.position -= n * (depth * (1f - share));
			}
			float va = Vector3.Dot(a.velocity, n), vb = b ? Vector3.Dot(b.velocity, n) : 0f;
			if (va - vb >= 0f) return;
			if (!b) { a.velocity -= (va > -bounceThreshold ? 1f : 2f) * va * n; return; }
			float na = (va * (ma - mb) + 2f * mb * vb) / (ma + mb), nb = (vb * (mb - ma) + 2f * ma * va) / (ma + mb);
			a.velocity += (na - va) * n;
			b.velocity += (nb - vb) * n;
		}

		static Collision MakeCollision(Collider other, Rigidbody otherBody, Vector3 normal)
		{
			return new Collision { collider = other, rigidbody = otherBody, contacts = new[] { new ContactPoint { normal = normal } } };
		}

		static void SendBoth(Collider a, Collider b, string msg, object toA, object toB)
		{
			SendTo(a, msg, toA);
			SendTo(b, msg, toB);
		}

		// Messages go to the collider's object and to its body's object when that is another one.
		static void SendTo(Collider c, string msg, object arg)
		{
			if (!c) return;
			GameObject g = c.gameObject;
			Rigidbody rb = c.attachedRigidbody;
			Messages.Send(g, msg, arg);
			if (rb && rb.gameObject != g && rb.gameObject) Messages.Send(rb.gameObject, msg, arg);
		}
	}
}
