// Stand-in for the Unity engine (UnityEngine): a plain host for the game's scripts, not Unity's code.
// This file: the object model (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour),
// messages sent by name, coroutines and Instantiate's tree copy. The frame loop is Host (Scenes.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { DontRequireReceiver }

	public class Object
	{
		static int nextId;
		string m_Name = "";
		int m_Id = ++nextId;
		internal bool destroyed;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return m_Id; }

		// Unity's "fake null": a destroyed object compares equal to null and is false.
		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// The copy's own engine state; subclasses of the stand-in reset theirs.
		internal virtual void ResetForClone() { m_Id = ++nextId; destroyed = false; }
		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Host.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go)) return;
			// A non-root object is ignored without any message here; Unity ignores it too but logs
			// a warning.
			if (go.transform.parent != null) return;   // roots only
			Host.MoveToScene(go, Host.dontDestroyScene);
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		public static T FindObjectOfType<T>() where T : Object { foreach (Object o in Host.FindLive(typeof(T))) return (T)o; return null; }
		public static T[] FindObjectsOfType<T>() where T : Object { List<T> l = new List<T>(); foreach (Object o in Host.FindLive(typeof(T))) l.Add((T)o); return l.ToArray(); }
	}

	// Asset-like objects made by code (state machine behaviours, settings).
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal SceneData m_Scene;   // meaningful on roots; null for prefab assets
		readonly Transform m_Transform;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			Component.s_Owner = this;
			m_Transform = new Transform();
			Component.s_Owner = null;
			m_Transform.m_GameObject = this;
			components.Add(m_Transform);
			Host.objects.Add(this);
			if (inScene) m_Scene = Host.TargetScene();
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); } }
		internal SceneData sceneData { get { return m_Transform.root.m_GameObject.m_Scene; } }
		// In a loaded scene (not a prefab asset), alive and active.
		internal bool isLive { get { return !destroyed && activeInHierarchy && sceneData != null; } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = isLive;
			m_ActiveSelf = value;
			Host.LiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_Transform;
			GameObject prev = Component.s_Owner;
			Component.s_Owner = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { Component.s_Owner = prev; }
			c.m_GameObject = this;
			components.Add(c);
			Host.Register(c);
			if (c is MonoBehaviour mb && isLive && !Host.IsDeferred(this)) mb.Activate();
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default(T); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { T[] all = GetComponentsInChildren<T>(includeInactive); return all.Length > 0 ? all[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); CollectChildren(l, includeInactive); return l.ToArray(); }
		void CollectChildren<T>(List<T> l, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (c is T t) l.Add(t);
			foreach (Transform ch in m_Transform.m_Children) ch.m_GameObject.CollectChildren(l, includeInactive);
		}
		public T GetComponentInParent<T>() { for (Transform t = m_Transform; t != null; t = t.m_Parent) { T c = t.m_GameObject.GetComponent<T>(); if (c != null) return c; } return default(T); }

		/// <summary>
		/// When no script has the method, nothing happens here. Unity's default SendMessage
		/// requires a receiver and logs an error in that case.
		/// </summary>
		public void SendMessage(string methodName, object value = null) { Messages.Send(this, methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null); }

		// Finds an active object by name, or by a path "a/b/c" from a root.
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in Host.objects)
			{
				if (!go.isLive || go.name != path[path.Length - 1]) continue;
				Transform t = go.m_Transform;
				int i = path.Length - 1;
				while (i > 0 && t.m_Parent != null && t.m_Parent.name == path[i - 1]) { t = t.m_Parent; i--; }
				if (i == 0 && (!name.StartsWith("/") || t.m_Parent == null)) return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[ThreadStatic] internal static GameObject s_Owner;   // set while AddComponent constructs
		internal GameObject m_GameObject;

		public Component() { m_GameObject = s_Owner; }
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.transform; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		/// <summary>
		/// An undefined tag just gives false here; Unity reports an error for a tag missing from
		/// its tag list.
		/// </summary>
		public bool CompareTag(string t) { return m_GameObject.tag == t; }

		// Called on each copy made by Instantiate after its fields were copied and remapped.
		protected internal virtual void OnCloned() { }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		/// <summary>
		/// Only a direct child with exactly that name matches. Unity's Transform.Find also accepts
		/// a path such as "a/b" through descendants.
		/// </summary>
		public Transform Find(string childName) { return m_Children.Find(c => c.name == childName); }
		public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (ReferenceEquals(t, p)) return true; return false; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_Parent)) return;
			if (p != null && p.IsChildOf(this)) return;
			GameObject go = m_GameObject;
			bool was = go.isLive;
			SceneData oldScene = go.sceneData;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else go.m_Scene = oldScene;
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Host.LiveChanged(go, was);
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? v : m_Parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; OnEnabledChanged(); }
		}
		internal virtual void OnEnabledChanged() { }
	}

	// A wait polled each frame: the coroutine goes on once keepWaiting is false.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until;
		public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
		public override bool keepWaiting { get { return Time.unscaledTime < until; } }
	}

	// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested), resumed each frame after Update.
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		int waitFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

		internal bool Ready() { return !done && Time.frameCount >= waitFrame; }

		internal void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Host.ReportException(e); done = true; return; }
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) { done = true; return; }
					continue;
				}
				object y = top.Current;
				// A polled wait is first checked on the next frame.
				if (y is IEnumerator e2)
				{
					stack.Push(e2);
					if (!(y is CustomYieldInstruction)) continue;
				}
				// Any other yielded object, a Coroutine included, resumes after one frame here. In
				// Unity, yielding a Coroutine waits until that coroutine has finished.
				waitFrame = Time.frameCount + 1;
				return;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enabledCalled, started;
		internal List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal Action[] m_Messages;

		internal override void ResetForClone()
		{
			base.ResetForClone();
			awoken = enabledCalled = started = false;
			m_Coroutines = new List<Coroutine>();
			m_Messages = null;
		}

		// The lifecycle messages of this script's type, bound to this instance (null when it has none).
		internal void Call(Msg m)
		{
			if (m_Messages == null) m_Messages = Messages.Bind(this);
			Action a = m_Messages[(int)m];
			if (a == null) return;
			try { a(); }
			catch (Exception e) { Host.ReportException(e); }
		}
		internal bool Has(Msg m) { if (m_Messages == null) m_Messages = Messages.Bind(this); return m_Messages[(int)m] != null; }
		internal bool CanRun { get { return !destroyed && enabledCalled && enabled && m_GameObject.isLive; } }

		// Awake once, then OnEnable if enabled; only while the object is live.
		internal void Activate()
		{
			if (destroyed || !m_GameObject.isLive) return;
			if (!awoken) { awoken = true; Call(Msg.Awake); }
			if (enabled && !enabledCalled && !destroyed && m_GameObject.isLive) { enabledCalled = true; Call(Msg.OnEnable); }
		}
		internal void Deactivate()
		{
			if (enabledCalled) { enabledCalled = false; Call(Msg.OnDisable); }
			StopAllCoroutines();
		}
		internal override void OnEnabledChanged()
		{
			if (!awoken || destroyed || m_GameObject == null || !m_GameObject.isLive) return;
			if (enabled && !enabledCalled) { enabledCalled = true; Call(Msg.OnEnable); }
			else if (!enabled && enabledCalled) { enabledCalled = false; Call(Msg.OnDisable); }
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// On an inactive object this just returns null. Unity also refuses to start the
			// coroutine there, but logs an error.
			if (routine == null || m_GameObject == null || !m_GameObject.activeInHierarchy) return null;
			Coroutine co = new Coroutine(this, routine);
			m_Coroutines.Add(co);
			Host.coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines) c.done = true; m_Coroutines.Clear(); }
	}

	internal enum Msg { Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, Count }

	// Messages called by name on scripts (private methods too), looked up once per type.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		// Methods of that name with 0 or 1 parameter, the most derived first.
		static MethodInfo[] Lookup(Type type, string name)
		{
			lock (cache)
			{
				if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
				List<MethodInfo> l = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters && !l.Exists(o => o.GetBaseDefinition() == mi.GetBaseDefinition()))
							l.Add(mi);
				return cache[(type, name)] = l.ToArray();
			}
		}

		static MethodInfo Find(Type type, string name, object value)
		{
			MethodInfo none = null;
			foreach (MethodInfo mi in Lookup(type, name))
			{
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return mi;
				if (ps.Length == 0 && none == null) none = mi;
			}
			return none;
		}

		// A method returning IEnumerator runs as a coroutine.
		static void Call(MonoBehaviour mb, MethodInfo mi, object value)
		{
			try
			{
				object r = mi.Invoke(mb, mi.GetParameters().Length == 1 ? new[] { value } : null);
				if (r is IEnumerator e && mb.m_GameObject.activeInHierarchy) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Host.ReportException(e.InnerException ?? e); }
		}

		// Calls the method on every script of the object.
		internal static void Send(GameObject go, string name, object value)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				MethodInfo mi = Find(mb.GetType(), name, value);
				if (mi != null) Call(mb, mi, value);
			}
		}

		internal static Action[] Bind(MonoBehaviour mb)
		{
			Action[] a = new Action[(int)Msg.Count];
			for (int i = 0; i < a.Length; i++)
			{
				MethodInfo mi = Find(mb.GetType(), ((Msg)i).ToString(), null);
				if (mi == null || mi.GetParameters().Length != 0) continue;
				if (mi.ReturnType == typeof(void)) a[i] = (Action)mi.CreateDelegate(typeof(Action), mb);
				else a[i] = () => Call(mb, mi, null);
			}
			return a;
		}

		// OnApplicationPause(bool) and the like, on every live script.
		internal static void SendToAll(string name, object value)
		{
			foreach (MonoBehaviour mb in Host.scripts.ToArray())
				if (mb.awoken && !mb.destroyed && mb.m_GameObject.isLive)
				{
					MethodInfo mi = Find(mb.GetType(), name, value);
					if (mi != null) Call(mb, mi, value);
				}
		}
	}

	// Instantiate: copies an object tree; fields referring inside the tree are pointed at the copies.
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object copy = original.ShallowCopy();
				copy.ResetForClone();
				CopyFields(copy, map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Value, map, 0);
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
				if (kv.Key is Component && !(kv.Key is Transform) && kv.Value is Component cc) cc.OnCloned();

			Transform t = root.transform;
			if (parent != null)
			{
				root.m_Scene = null;
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			else
			{
				root.m_Scene = Host.TargetScene();
				t.m_LocalPosition = src.transform.position;
				t.m_LocalRotation = src.transform.rotation;
			}
			foreach (object o in map.Values) if (o is Component c && !(o is Transform)) Host.Register(c);
			Host.LiveChanged(root, false);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name, false);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			Transform st = src.transform, t = go.transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			map[src] = go;
			map[st] = t;
			if (parent != null) { t.m_Parent = parent.transform; parent.transform.m_Children.Add(t); }
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				// Every field of the component is copied, private and non-serialized ones
				// included, and CopyFields later gives lists and dictionaries their own copies.
				// Unity's Instantiate copies only serialized fields, so the rest, dictionaries
				// included, start from their field initializers.
				Component copy = (Component)c.ShallowCopy();
				copy.ResetForClone();
				copy.m_GameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform ch in st.m_Children) CopyTree(ch.m_GameObject, go, map);
			return go;
		}

		static bool IsEngineBase(Type t) { return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object); }

		static FieldInfo[] Fields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out FieldInfo[] f)) return f;
				List<FieldInfo> l = new List<FieldInfo>();
				for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
					foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!fi.FieldType.IsValueType && fi.FieldType != typeof(string)) l.Add(fi);
				return fieldCache[type] = l.ToArray();
			}
		}

		// Points the object's fields at copies: objects of the tree, and own copies of lists, arrays,
		// dictionaries and serializable plain classes (so a copy never shares them with its original).
		static void CopyFields(object obj, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				object v = f.GetValue(obj);
				object nv = CopyValue(v, map, depth);
				if (!ReferenceEquals(v, nv)) f.SetValue(obj, nv);
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v is Delegate || v is Type || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out object mapped)) return mapped;
			if (v is Object || depth > 8) return v;
			Type type = v.GetType();
			if (v is Array arr)
			{
				Array a = (Array)arr.Clone();
				map[v] = a;
				if (!type.GetElementType().IsValueType && a.Rank == 1)
					for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return a;
			}
			if (type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null && (v is IList || v is IDictionary))
			{
				object copy = Activator.CreateInstance(type);
				map[v] = copy;
				if (v is IList src) foreach (object o in src) ((IList)copy).Add(CopyValue(o, map, depth + 1));
				else foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)copy)[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace != null && type.Namespace.StartsWith("System")) return v;
			if (type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				map[v] = copy;
				CopyFields(copy, map, depth + 1);
				return copy;
			}
			return v;
		}
	}
}
