// Part of a stand-in for the Unity engine (UnityEngine): own code written from the game's calls, not Unity's.
// A minimal physics step: bodies move by their velocity; spheres bounce off boxes and spheres and report
// collision and trigger messages. Joints and wheels are plain state.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
	}

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, detectCollisions = true, useGravity = true;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		bool sleeping;

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
		}
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
		public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		// Change of velocity a force gives in one fixed step.
		Vector3 Delta(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) { velocity += Delta(force, mode); sleeping = false; } }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }
		// Torques change the angular velocity as for a unit inertia.
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) { angularVelocity += Delta(torque, mode); sleeping = false; } }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }

		internal void Integrate(float dt)
		{
			if (sleeping) return;
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= Mathf.Max(0f, 1f - drag * dt);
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
		public Vector3 ClosestPoint(Vector3 p) { return bounds.ClosestPoint(p); }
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

	// Plain state: the wheel reports a pose at its centre, turned by steerAngle and by the spin rpm gives.
	public class WheelCollider : Collider
	{
		public float motorTorque, brakeTorque, steerAngle, rpm, radius = 0.5f, mass = 20f, suspensionDistance = 0.3f;
		float spin;

		public void GetWorldPose(out Vector3 pos, out Quaternion quat)
		{
			pos = transform.TransformPoint(center);
			quat = transform.rotation * Quaternion.Euler(spin, steerAngle, 0f);
		}
		internal void Spin(float dt) { spin = Mathf.Repeat(spin + rpm * 6f * dt, 360f); }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public float separation;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity, impulse;
		// The object of the other body, or of its collider when it has none.
		public GameObject gameObject { get { return rigidbody ? rigidbody.gameObject : collider ? collider.gameObject : null; } }
		public Transform transform { get { GameObject g = gameObject; return g ? g.transform : null; } }
		public int contactCount { get { return contacts.Length; } }
		public ContactPoint GetContact(int i) { return contacts[i]; }
	}

	public struct LayerMask
	{
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
		public static int NameToLayer(string name) { return System.Array.IndexOf(Host.layerNames, name); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? Host.layerNames[layer] ?? "" : ""; }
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

	public struct JointSpring { public float spring, damper, targetPosition; }
	public struct JointLimits { public float min, max, bounciness, bounceMinVelocity, contactDistance; }
	public struct JointMotor { public float targetVelocity, force; public bool freeSpin; }

	// Plain state. A body held by a joint with a connected body is not moved by the physics step.
	public class HingeJoint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor, connectedAnchor, axis = Vector3.right;
		public bool useSpring, useLimits, useMotor, autoConfigureConnectedAnchor = true;
		public JointSpring spring;
		public JointLimits limits;
		public JointMotor motor;
		public float breakForce = Mathf.Infinity, breakTorque = Mathf.Infinity;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		// Bodies meeting slower than this along the normal do not bounce: they stay in contact.
		public static float bounceThreshold = 2f;
		// Distance at which resting spheres still count as touching.
		const float ContactOffset = 0.001f;
		static bool[,] ignored = new bool[32, 32];
		// Touching pairs of the last step: first collider is the sphere tested; value: was a trigger pair.
		static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

		public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { ignored[a, b] = ignored[b, a] = ignore; }
		public static bool GetIgnoreLayerCollision(int a, int b) { return ignored[a, b]; }

		// Forgets layer settings and touching pairs (and the audio listener's state); for the host's reset.
		internal static void HostReset()
		{
			AudioListener.pause = false;
			AudioListener.volume = 1f;
			gravity = new Vector3(0f, -9.81f, 0f);
			bounceThreshold = 2f;
			ignored = new bool[32, 32];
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
			foreach (WheelCollider w in Object.FindObjectsOfType<WheelCollider>()) w.Spin(step);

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
					if (orb == srb || ignored[s.gameObject.layer, o.gameObject.layer]) continue;
					bool trigger = s.isTrigger || o.isTrigger;
					// Contacts need a moving body; a sphere pair of two bodies is handled once.
					if (!trigger && !Dynamic(srb)) continue;
					if (o is SphereCollider && orb && (trigger || Dynamic(orb)) && (now.ContainsKey((o, s)) || touching.ContainsKey((o, s)))) continue;
					Vector3 normal, point;
					float depth;
					if (!Overlap(s, o, out normal, out point, out depth)) continue;
					now[(s, o)] = trigger;
					bool first = !touching.ContainsKey((s, o));
					if (trigger)
					{
						if (first) SendBoth(s, o, "OnTriggerEnter", o, s);
						else SendBoth(s, o, "OnTriggerStay", o, s);
						continue;
					}
					Vector3 vs = srb.velocity, vo = orb ? orb.velocity : Vector3.zero;
					Resolve(srb, Dynamic(orb) && o is SphereCollider ? orb : null, normal, depth);
					string msg = first ? "OnCollisionEnter" : "OnCollisionStay";
					SendTo(s, msg, MakeCollision(s, o, orb, normal, point, depth, vs - vo));
					SendTo(o, msg, MakeCollision(o, s, srb, -normal, point, depth, vo - vs));
				}
			}
			foreach (var pair in touching)
			{
				if (now.ContainsKey(pair.Key) || !pair.Key.Item1.Live || !pair.Key.Item2.Live) continue;
				Collider a = pair.Key.Item1, b = pair.Key.Item2;
				if (pair.Value) SendBoth(a, b, "OnTriggerExit", b, a);
				else
				{
					SendTo(a, "OnCollisionExit", MakeCollision(a, b, b.attachedRigidbody, Vector3.zero, Vector3.zero, 0f, Vector3.zero));
					SendTo(b, "OnCollisionExit", MakeCollision(b, a, a.attachedRigidbody, Vector3.zero, Vector3.zero, 0f, Vector3.zero));
				}
			}
			touching = now;
		}

		// Sphere against a box or sphere; normal points from o towards the sphere, depth > -ContactOffset when touching.
		static bool Overlap(SphereCollider s, Collider o, out Vector3 normal, out Vector3 point, out float depth)
		{
			Vector3 c = s.transform.TransformPoint(s.center);
			float r = s.WorldRadius;
			if (o is SphereCollider os)
			{
				Vector3 oc = os.transform.TransformPoint(os.center), d = c - oc;
				float dist = d.magnitude;
				normal = dist > 1e-6f ? d / dist : Vector3.up;
				depth = r + os.WorldRadius - dist;
				point = oc + normal * os.WorldRadius;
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
					q[axis] = h[axis] * n[axis];
					depth = r + best;
				}
				normal = rot * n;
				point = bc + rot * q;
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

		static Collision MakeCollision(Collider self, Collider other, Rigidbody otherBody, Vector3 normal, Vector3 point, float depth, Vector3 relVel)
		{
			ContactPoint cp = new ContactPoint { point = point, normal = normal, separation = -depth, thisCollider = self, otherCollider = other };
			return new Collision { collider = other, rigidbody = otherBody, contacts = new[] { cp }, relativeVelocity = relVel };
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
			g.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			if (rb && rb.gameObject != g && rb.gameObject) rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
