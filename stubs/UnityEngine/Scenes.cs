// Stand-in for the Unity engine (UnityEngine): a plain host for the game's scripts, not Unity's code.
// This file: scenes (SceneManager, Scene) and Host, the stand-in's own host-side API
// (not part of Unity) that the example and the tests use to register scenes and run frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	// One loaded (or loading) scene; the pseudo-scene "DontDestroyOnLoad" is one too.
	internal sealed class SceneData
	{
		internal readonly string name;
		internal readonly int buildIndex;
		internal readonly Action build;
		internal bool loaded, unloaded;
		internal SceneData(string name, int buildIndex, Action build) { this.name = name; this.buildIndex = buildIndex; this.build = build; }
	}

	public struct Scene
	{
		internal readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		public string name { get { return data?.name; } }
		public int buildIndex { get { return data != null ? data.buildIndex : -1; } }
		public bool isLoaded { get { return data != null && data.loaded; } }
		public bool IsValid() { return data != null && !data.unloaded; }
	}

	public static class SceneManager
	{
		public static int sceneCount { get { return Host.loadedScenes.Count; } }
		public static int sceneCountInBuildSettings { get { return Host.buildSceneCount; } }
		public static Scene GetSceneAt(int index) { return new Scene(Host.loadedScenes[index]); }
		public static Scene GetSceneByName(string name) { return new Scene(Host.FindScene(s => s.name == name)); }
		public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(Host.FindScene(s => s.buildIndex == buildIndex)); }

		// Loads happen at the start of the next frame; no caller reads an AsyncOperation, so none is returned.
		public static void LoadScene(int sceneBuildIndex) { Host.RequestLoad(null, sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadSceneAsync(string sceneName) { Host.RequestLoad(sceneName, -1, LoadSceneMode.Single); }
		public static void LoadSceneAsync(int sceneBuildIndex) { Host.RequestLoad(null, sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { Host.RequestLoad(null, sceneBuildIndex, mode); }
		public static void UnloadSceneAsync(int sceneBuildIndex) { Host.RequestUnload(GetSceneByBuildIndex(sceneBuildIndex).data); }
	}
}

namespace UnityEngine
{
	// What Unity's player does around the scripts: registers scenes built in code, makes prefab assets, runs
	// frames and feeds input; records what the game sends out (opened URLs, debug lines, Android calls, exceptions).
	public static class Host
	{
		public struct DebugLine
		{
			public Vector3 start, end;
			public float time;
		}
		sealed class SceneOp { internal SceneData scene; internal LoadSceneMode mode; internal bool unload; }
		sealed class SceneDef { internal string name; internal int buildIndex; internal Action build; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
		static readonly List<SceneDef> sceneDefs = new List<SceneDef>();
		static readonly List<SceneOp> sceneOps = new List<SceneOp>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> mainThread = new List<Action>();
		static readonly Dictionary<Assembly, List<MemberInfo>> singletonMembers = new Dictionary<Assembly, List<MemberInfo>>();
		internal static SceneData activeScene, dontDestroyScene, building;
		internal static int buildSceneCount { get { return sceneDefs.Count; } }
		static string m_DataPath;

		// Unscaled seconds of one frame (default 1/60).
		public static float frameTime = 1f / 60f;
		// Folder for persistentDataPath, temporaryCachePath and PlayerPrefs; default a fresh temp folder.
		public static string dataPath
		{
			get
			{
				if (m_DataPath == null) { m_DataPath = Path.Combine(Path.GetTempPath(), "unityhost-" + Guid.NewGuid().ToString("N")); Directory.CreateDirectory(m_DataPath); }
				return m_DataPath;
			}
			set { m_DataPath = value; if (value != null) Directory.CreateDirectory(value); PlayerPrefs.Forget(); }
		}
		public static readonly List<string> openedURLs = new List<string>();
		public static readonly List<DebugLine> debugLines = new List<DebugLine>();
		public static readonly List<string> androidCalls = new List<string>();
		// Exceptions thrown by scripts (Unity logs them and goes on).
		public static readonly List<Exception> exceptions = new List<Exception>();
		public static readonly List<string> log = new List<string>();
		internal static readonly string[] layerNames = DefaultLayers();
		public static string advertisingId = Guid.NewGuid().ToString();
		// A player by default, a development build; a test may run the game as in the editor, as a
		// release build, or with no network.
		public static bool isEditor;
		public static bool isDebugBuild = true;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		internal static event Action onReset;

		static string[] DefaultLayers()
		{
			string[] l = new string[32];
			l[0] = "Default"; l[5] = "UI";
			l[8] = "Ball"; l[9] = "Tile"; l[10] = "Pickup"; l[11] = "Seed";
			return l;
		}

		// Forgets every object, scene, registered scene, time, input and recording; clears game singletons.
		public static void Reset()
		{
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); scripts.Clear(); cameras.Clear(); coroutines.Clear();
			loadedScenes.Clear(); sceneDefs.Clear(); sceneOps.Clear(); pendingDestroy.Clear();
			lock (mainThread) mainThread.Clear();
			dontDestroyScene = new SceneData("DontDestroyOnLoad", -1, null) { loaded = true };
			activeScene = null;
			building = null;
			frameTime = 1f / 60f;
			Time.Reset();
			Input.Reset();
			Screen.width = 1080; Screen.height = 1920;
			openedURLs.Clear(); debugLines.Clear(); androidCalls.Clear(); exceptions.Clear(); log.Clear();
			advertisingId = Guid.NewGuid().ToString();
			isEditor = false;
			isDebugBuild = true;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			m_DataPath = null;
			PlayerPrefs.Forget();
			Physics.HostReset();
			ClearSingletons();
			onReset?.Invoke();
		}

		// Every static "instance" property or field of MonoBehaviour types in assemblies using the stand-in.
		static void ClearSingletons()
		{
			string me = typeof(Host).Assembly.GetName().Name;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm.IsDynamic) continue;
				if (!singletonMembers.TryGetValue(asm, out List<MemberInfo> members))
				{
					members = new List<MemberInfo>();
					if (asm == typeof(Host).Assembly || Array.Exists(asm.GetReferencedAssemblies(), n => n.Name == me))
					{
						Type[] types;
						try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
						const BindingFlags F = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
						foreach (Type t in types)
						{
							if (t == null || t.ContainsGenericParameters || !typeof(MonoBehaviour).IsAssignableFrom(t)) continue;
							foreach (PropertyInfo p in t.GetProperties(F)) if (p.Name == "instance" && p.GetSetMethod(true) != null && !p.PropertyType.IsValueType) members.Add(p);
							foreach (FieldInfo f in t.GetFields(F)) if (f.Name == "instance" && !f.IsLiteral && !f.IsInitOnly && !f.FieldType.IsValueType) members.Add(f);
						}
					}
					singletonMembers[asm] = members;
				}
				foreach (MemberInfo m in members)
				{
					try { if (m is PropertyInfo p) p.SetValue(null, null); else ((FieldInfo)m).SetValue(null, null); }
					catch (Exception) { }
				}
			}
		}

		// build runs when the scene loads; objects it creates belong to it and wake after it returns.
		public static void RegisterScene(string name, int buildIndex, Action build)
		{
			sceneDefs.RemoveAll(d => d.name == name || d.buildIndex == buildIndex);
			sceneDefs.Add(new SceneDef { name = name, buildIndex = buildIndex, build = build });
		}

		// A prefab asset: in no scene, never awakened or updated, not found by Find; Instantiate makes live copies.
		public static GameObject CreatePrefab(string name) { return new GameObject(name, false); }

		public static void SetMousePosition(Vector3 screenPos) { Input.mousePositionSet = screenPos; }
		// Press or release a mouse button; GetMouseButtonDown/Up report it during the next frame.
		public static void SetMouseButton(int button, bool down) { Input.Queue(button, down); }
		public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
		// Sends OnApplicationPause(paused) to every live script.
		public static void SendApplicationPause(bool paused) { Messages.SendToAll("OnApplicationPause", paused); }

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
		// Runs frames of frameTime until the given unscaled seconds have passed.
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / frameTime - 1e-4)); }

		// One frame: scene loads, Start, fixed steps (FixedUpdate + physics), Update, coroutines, animators, LateUpdate, Destroy.
		public static void RunFrame()
		{
			Time.BeginFrame(frameTime);
			Input.BeginFrame();
			debugLines.RemoveAll(l => l.time < Time.time);
			Action[] posted;
			lock (mainThread) { posted = mainThread.ToArray(); mainThread.Clear(); }
			foreach (Action a in posted) Guard(a);
			ProcessSceneOps();

			for (int i = 0; i < scripts.Count; i++)
			{
				MonoBehaviour mb = scripts[i];
				if (!mb.started && mb.CanRun) { mb.started = true; mb.Call(Msg.Start); }
			}

			float fdt = Time.fixedDeltaTime;
			while (fdt > 0f && Time.fixedTimeD + fdt <= Time.timeD + 1e-6)
			{
				Time.BeginFixed(fdt);
				RunPhase(Msg.FixedUpdate);
				Guard(() => Physics.Simulate(fdt));
				Time.EndFixed();
			}

			RunPhase(Msg.Update);
			ResumeCoroutines();
			foreach (Animator a in Live<Animator>()) Guard(a.HostUpdate);
			RunPhase(Msg.LateUpdate);

			for (int i = 0; i < pendingDestroy.Count; i++)
			{
				if (pendingDestroy[i].Value > Time.time) continue;
				Object o = pendingDestroy[i].Key;
				pendingDestroy.RemoveAt(i--);
				DestroyNow(o);
			}
			objects.RemoveAll(o => o.destroyed);
			scripts.RemoveAll(s => s.destroyed);
			cameras.RemoveAll(c => c.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		static void RunPhase(Msg m)
		{
			int n = scripts.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = scripts[i];
				if (mb.started && mb.CanRun && mb.Has(m)) mb.Call(m);
			}
		}

		static void ResumeCoroutines()
		{
			int n = coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine c = coroutines[i];
				if (c.done) continue;
				if (Object.IsNull(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (c.Ready()) c.Step();
			}
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { ReportException(e); }
		}

		internal static void ReportException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			exceptions.Add(e);
			Console.Error.WriteLine("Exception in a script: " + e);
		}

		// Runs an action at the start of the next frame (callbacks the engine makes "later").
		internal static void Post(Action a) { lock (mainThread) mainThread.Add(a); }

		// Live components of type T (enabled when Behaviours) on active objects of loaded scenes.
		internal static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (Object o in FindLive(typeof(T)))
				if (!(o is Behaviour b) || b.enabled) yield return (T)o;
		}

		// Components of that type on active objects of loaded scenes.
		internal static IEnumerable<Object> FindLive(Type type)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				GameObject go = objects[i];
				if (!go.isLive) continue;
				for (int k = 0; k < go.components.Count; k++)
				{
					Component c = go.components[k];
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
				}
			}
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) scripts.Add(mb);
			if (c is Camera cam) cameras.Add(cam);
		}

		internal static SceneData TargetScene()
		{
			if (building != null) return building;
			if (activeScene == null)
			{
				activeScene = new SceneData("Untitled", -1, null) { loaded = true };
				loadedScenes.Add(activeScene);
			}
			return activeScene;
		}

		internal static bool IsDeferred(GameObject go) { return building != null && go.sceneData == building; }

		internal static void MoveToScene(GameObject root, SceneData scene)
		{
			bool was = root.isLive;
			root.m_Scene = scene;
			LiveChanged(root, was);
		}

		// After an object's activity or place changed: Awake/OnEnable when it became live, OnDisable when it stopped.
		internal static void LiveChanged(GameObject go, bool was)
		{
			bool now = go.isLive;
			// While a scene is built, an object leaving it (DontDestroyOnLoad, reparented) wakes at once.
			if (now && (!was || building != null) && !IsDeferred(go)) ActivateTree(go);
			else if (was && !now) DeactivateTree(go, true);
		}

		static void ActivateTree(GameObject go)
		{
			if (!go.m_ActiveSelf || go.destroyed) return;
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) mb.Activate();
			foreach (Transform t in go.transform.m_Children.ToArray()) ActivateTree(t.gameObject);
		}

		static void DeactivateTree(GameObject go, bool top)
		{
			if (!top && !go.m_ActiveSelf) return;
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) mb.Deactivate();
			foreach (Transform t in go.transform.m_Children.ToArray()) DeactivateTree(t.gameObject, false);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				if (go.isLive) DeactivateTree(go, true);
				SendDestroy(go);
				Transform p = go.transform.parent;
				if (p != null) p.m_Children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				if (c is Transform) return;   // a transform goes only with its object
				if (c is MonoBehaviour mb)
				{
					mb.Deactivate();
					if (mb.awoken) mb.Call(Msg.OnDestroy);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void SendDestroy(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					if (mb.awoken) mb.Call(Msg.OnDestroy);
				}
				c.destroyed = true;
			}
			foreach (Transform t in go.transform.m_Children.ToArray()) SendDestroy(t.gameObject);
			go.destroyed = true;
		}

		internal static SceneData FindScene(Predicate<SceneData> match)
		{
			foreach (SceneData s in loadedScenes) if (match(s)) return s;
			foreach (SceneOp op in sceneOps) if (!op.unload && match(op.scene)) return op.scene;
			return null;
		}

		// A scene not registered does not load (Unity logs an error).
		internal static void RequestLoad(string name, int buildIndex, LoadSceneMode mode)
		{
			SceneDef def = sceneDefs.Find(d => name != null ? d.name == name : d.buildIndex == buildIndex);
			if (def != null) sceneOps.Add(new SceneOp { scene = new SceneData(def.name, def.buildIndex, def.build), mode = mode });
		}

		internal static void RequestUnload(SceneData scene)
		{
			if (scene != null && !scene.unloaded && scene != dontDestroyScene) sceneOps.Add(new SceneOp { scene = scene, unload = true });
		}

		// Requests made before this frame complete now; those made while loading wait for the next frame.
		static void ProcessSceneOps()
		{
			foreach (SceneOp op in sceneOps.ToArray())
			{
				sceneOps.Remove(op);
				if (op.unload) UnloadScene(op.scene);
				else LoadScene(op.scene, op.mode);
			}
		}

		static void LoadScene(SceneData scene, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) foreach (SceneData s in loadedScenes.ToArray()) UnloadScene(s);
			scene.loaded = true;
			loadedScenes.Add(scene);
			if (mode == LoadSceneMode.Single || activeScene == null) activeScene = scene;
			building = scene;
			try { scene.build?.Invoke(); }
			catch (Exception e) { ReportException(e); }
			finally { building = null; }
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && go.m_Scene == scene && go.isLive) ActivateTree(go);
		}

		static void UnloadScene(SceneData scene)
		{
			if (!scene.loaded) { scene.unloaded = true; sceneOps.RemoveAll(o => o.scene == scene); return; }
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && go.m_Scene == scene) DestroyNow(go);
			scene.loaded = false;
			scene.unloaded = true;
			loadedScenes.Remove(scene);
			if (activeScene == scene) activeScene = loadedScenes.Count > 0 ? loadedScenes[0] : null;
		}
	}
}
