// Stand-in for the Unity engine (UnityEngine): a plain host for the game's scripts, not Unity's code.
// This file: engine services (Time, Input, Screen, Camera, Application, PlayerPrefs, Debug, WWW,
// WWWForm, AndroidJavaObject/AndroidJavaClass) driven and recorded by Host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Time
	{
		internal static double timeD, unscaledTimeD, fixedTimeD;
		static float m_Delta, m_UnscaledDelta, m_TimeScale = 1f;
		internal static bool inFixed;

		public static float timeScale { get { return m_TimeScale; } set { m_TimeScale = Math.Max(0f, value); } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get { return (float)(inFixed ? fixedTimeD : timeD); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : m_Delta; } }
		public static float unscaledDeltaTime { get { return m_UnscaledDelta; } }
		public static float unscaledTime { get { return (float)unscaledTimeD; } }
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			timeD = unscaledTimeD = fixedTimeD = 0;
			m_Delta = m_UnscaledDelta = 0f;
			m_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			inFixed = false;
			frameCount = 0;
		}
		internal static void BeginFrame(float frame)
		{
			frameCount++;
			m_UnscaledDelta = frame;
			m_Delta = Math.Min(frame, 1f / 3f) * m_TimeScale;   // Unity's default maximumDeltaTime
			timeD += m_Delta;
			unscaledTimeD += frame;
		}
		internal static void BeginFixed(float step) { fixedTimeD += step; inFixed = true; }
		internal static void EndFixed() { inFixed = false; }
	}

	// Mouse as set by Host; a press or release shows as Down/Up during the next frame.
	public static class Input
	{
		internal static Vector3 mousePositionSet;
		static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
		static readonly Dictionary<int, Queue<bool>> queued = new Dictionary<int, Queue<bool>>();

		internal static void Queue(int button, bool isDown)
		{
			if (!queued.TryGetValue(button, out Queue<bool> q)) queued[button] = q = new Queue<bool>();
			q.Enqueue(isDown);
		}
		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyValuePair<int, Queue<bool>> kv in queued)
			{
				if (kv.Value.Count == 0) continue;
				if (kv.Value.Dequeue()) { if (held.Add(kv.Key)) down.Add(kv.Key); }
				else if (held.Remove(kv.Key)) up.Add(kv.Key);
			}
		}
		internal static void Reset() { mousePositionSet = Vector3.zero; held.Clear(); down.Clear(); up.Clear(); queued.Clear(); }

		public static Vector3 mousePosition { get { return mousePositionSet; } }
		public static bool GetMouseButton(int button) { return held.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(button); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1080 by 1920 unless Host sets them, unlike Unity, where width and height report
		/// the real window or display.
		/// </summary>
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
	}

	// Unity's camera convention: it looks along +z of its transform; viewport (0,0) is bottom left.
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f;
		/// <summary>
		/// A private constant here, while Unity's Camera exposes nearClipPlane as a property that
		/// can be read and set; its default there is also 0.3.
		/// </summary>
		const float nearClipPlane = 0.3f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Host.cameras) if (!c.destroyed && c.enabled && c.gameObject.isLive && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		// The whole screen.
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// Half the view's height at distance z (the same at any distance when orthographic).
		float HalfHeight(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z), w = h * aspect;
			return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z), w = h * aspect;
			return new Vector3(w != 0f ? l.x / w * 0.5f + 0.5f : 0.5f, h != 0f ? l.y / h * 0.5f + 0.5f : 0.5f, l.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		// From the near plane: through the point (perspective) or along the view (orthographic).
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}
	}

	public static class Application
	{
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		public static string persistentDataPath { get { return Host.dataPath; } }
		public static string temporaryCachePath { get { string p = Host.dataPath + "/cache"; Directory.CreateDirectory(p); return p; } }
		public static bool isEditor { get { return Host.isEditor; } }
		public static NetworkReachability internetReachability { get { return Host.internetReachability; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Only records the URL in Host.openedURLs, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Host.openedURLs.Add(url); }
		// Answers on the next frame with the host's id (tracking enabled).
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
		{
			string id = Host.advertisingId;
			Host.Post(() => delegateMethod(id, true, ""));
			return true;
		}
	}

	// Kept in Host.dataPath/playerprefs.txt: one "type<TAB>key<TAB>value" a line; written on each change.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static string FilePath { get { return Host.dataPath + "/playerprefs.txt"; } }
		internal static void Forget() { data = null; }

		static Dictionary<string, object> Data
		{
			get
			{
				if (data != null) return data;
				data = new Dictionary<string, object>();
				if (!File.Exists(FilePath)) return data;
				foreach (string line in File.ReadAllLines(FilePath))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string key = Unescape(p[1]), v = Unescape(p[2]);
					if (p[0] == "i") data[key] = int.Parse(v, CultureInfo.InvariantCulture);
					else data[key] = v;
				}
				return data;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 >= s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Data)
			{
				string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(kv.Value is int ? "i" : "s").Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(FilePath, b.ToString());
		}
		public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Data[key] = value; Save(); }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
		public static void DeleteAll() { Data.Clear(); Save(); }
	}

	public class Logger
	{
		public bool logEnabled = true;
	}

	// Log messages go to Host.log while the logger is enabled; debug lines go to Host.debugLines for one frame.
	public static class Debug
	{
		public static Logger logger { get; } = new Logger();
		public static bool isDebugBuild { get { return Host.isDebugBuild; } }

		public static void Log(object message) { if (logger.logEnabled) Host.log.Add(Convert.ToString(message)); }
		public static void DrawLine(Vector3 start, Vector3 end) { Host.debugLines.Add(new Host.DebugLine { start = start, end = end, time = Time.time }); }
	}

	// A request fetched in the background (http/https) or read at once (file://); a coroutine yielding it waits until isDone.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly object sync = new object();
		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Texture2D m_Texture;

		public string url { get; private set; }
		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { ReadFile(url.Substring(7)); return; }
			if (url == null || !(url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
			{
				m_Error = "<url> malformed";
				m_Done = true;
				return;
			}
			Task.Run(() => Fetch(postData, headers));
		}

		void ReadFile(string path)
		{
			if (!File.Exists(path)) path = Uri.UnescapeDataString(path);
			try { m_Bytes = File.ReadAllBytes(path); }
			catch (Exception) { m_Error = "Couldn't open file " + path; }
			m_Done = true;
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (HttpResponseMessage resp = await client.SendAsync(req).ConfigureAwait(false))
				{
					byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					lock (sync)
					{
						m_Bytes = body;
						if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e) { lock (sync) m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
			finally { m_Done = true; }
		}

		public override bool keepWaiting { get { return !m_Done; } }
		public string error { get { if (!m_Done) return null; lock (sync) return m_Error; } }
		public byte[] bytes { get { if (!m_Done) return new byte[0]; lock (sync) return m_Bytes; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Texture2D texture
		{
			get
			{
				// Built once and reused on later reads, unlike Unity's WWW, whose texture property
				// makes a new Texture2D on every access.
				if (m_Texture == null) { m_Texture = new Texture2D(2, 2); m_Texture.LoadImage(bytes); }
				return m_Texture;
			}
		}
		/// <summary>
		/// Does nothing here; in Unity, disposing a WWW aborts a request still in flight and frees
		/// it.
		/// </summary>
		public void Dispose() { }
	}

	// Fields sent url-encoded.
	public class WWWForm
	{
		readonly List<string> parts = new List<string>();

		public void AddField(string fieldName, string value) { parts.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }

		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", parts)); } }
	}

	// Records each call into Host.androidCalls; object results are new recording objects, others default.
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		public AndroidJavaObject(string className, params object[] args) : this(className, true, args) { }
		internal AndroidJavaObject(string className, bool record, object[] args)
		{
			this.className = className;
			if (record) Host.androidCalls.Add("new " + className + "(" + Args(args) + ")");
		}

		static string Args(object[] args)
		{
			if (args == null) return "";
			List<string> l = new List<string>();
			foreach (object a in args) l.Add(a == null ? "null" : a is AndroidJavaObject j ? j.className : a is string s ? "\"" + s + "\"" : Convert.ToString(a, CultureInfo.InvariantCulture));
			return string.Join(", ", l);
		}
		static T Result<T>(string text)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(text, false, null);
			return default(T);
		}
		string Record(string member, object[] args) { string t = className + "." + member + "(" + Args(args) + ")"; Host.androidCalls.Add(t); return t; }

		public void Call(string methodName, params object[] args) { Record(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Result<T>(Record(methodName, args)); }
		public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Record(methodName, args)); }
		// A string field answers its own qualified name (e.g. "android.content.Intent.ACTION_SEND").
		public T Get<T>(string fieldName) { string t = className + "." + fieldName; Host.androidCalls.Add(t); return typeof(T) == typeof(string) ? (T)(object)t : Result<T>(t); }
		public T GetStatic<T>(string fieldName) { return Get<T>(fieldName); }
		/// <summary>
		/// Does nothing here, while Unity's AndroidJavaObject releases its Java reference on
		/// Dispose.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, false, null) { Host.androidCalls.Add("class " + className); }
	}
}
