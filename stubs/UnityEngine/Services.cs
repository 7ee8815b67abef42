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
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public static class Time
	{
		internal static double timeD, unscaledTimeD, fixedTimeD;
		static float m_Delta, m_UnscaledDelta, m_TimeScale = 1f;
		internal static bool inFixed;

		public static float timeScale { get { return m_TimeScale; } set { m_TimeScale = Math.Max(0f, value); } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float time { get { return (float)(inFixed ? fixedTimeD : timeD); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : m_Delta; } }
		public static float smoothDeltaTime { get { return m_Delta; } }
		public static float unscaledDeltaTime { get { return m_UnscaledDelta; } }
		public static float unscaledTime { get { return (float)unscaledTimeD; } }
		public static float realtimeSinceStartup { get { return (float)unscaledTimeD; } }
		public static float fixedTime { get { return (float)fixedTimeD; } }
		public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			timeD = unscaledTimeD = fixedTimeD = 0;
			m_Delta = m_UnscaledDelta = 0f;
			m_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
			inFixed = false;
			frameCount = 0;
		}
		internal static void BeginFrame(float frame)
		{
			frameCount++;
			m_UnscaledDelta = frame;
			m_Delta = Math.Min(frame, maximumDeltaTime) * m_TimeScale;
			timeD += m_Delta;
			unscaledTimeD += frame;
		}
		internal static void BeginFixed(float step) { fixedTimeD += step; inFixed = true; }
		internal static void EndFixed() { inFixed = false; }
	}

	// Mouse and keys as set by Host; a press or release shows as Down/Up during the next frame.
	public static class Input
	{
		internal static Vector3 mousePositionSet;
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, Queue<bool>> queued = new Dictionary<KeyCode, Queue<bool>>();

		internal static KeyCode MouseKey(int button) { return KeyCode.Mouse0 + button; }
		internal static void Queue(KeyCode key, bool isDown)
		{
			if (!queued.TryGetValue(key, out Queue<bool> q)) queued[key] = q = new Queue<bool>();
			q.Enqueue(isDown);
		}
		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyValuePair<KeyCode, Queue<bool>> kv in queued)
			{
				if (kv.Value.Count == 0) continue;
				if (kv.Value.Dequeue()) { if (held.Add(kv.Key)) down.Add(kv.Key); }
				else if (held.Remove(kv.Key)) up.Add(kv.Key);
			}
		}
		internal static void Reset() { mousePositionSet = Vector3.zero; held.Clear(); down.Clear(); up.Clear(); queued.Clear(); }

		public static Vector3 mousePosition { get { return mousePositionSet; } }
		public static bool GetMouseButton(int button) { return held.Contains(MouseKey(button)); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(MouseKey(button)); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(MouseKey(button)); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		// A touch device: the held primary button is one touch.
		public static int touchCount { get { return GetMouseButton(0) ? 1 : 0; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static float GetAxis(string axisName) { return 0f; }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
		public static float dpi { get { return 420f; } }
	}

	// Unity's camera convention: it looks along +z of its transform; viewport (0,0) is bottom left.
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public int cullingMask = -1;
		public Color backgroundColor;
		float m_Aspect = -1f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Host.cameras) if (!c.destroyed && c.enabled && c.gameObject.isLive && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return new List<Camera>(Host.Live<Camera>()).ToArray(); } }

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect { get { return m_Aspect > 0f ? m_Aspect : pixelRect.width / pixelRect.height; } set { m_Aspect = value; } }
		public void ResetAspect() { m_Aspect = -1f; }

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
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		// From the near plane: through the point (perspective) or along the view (orthographic).
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
	}

	public static class Application
	{
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		public static string persistentDataPath { get { return Host.dataPath; } }
		public static string dataPath { get { return Host.dataPath; } }
		public static string streamingAssetsPath { get { return Host.dataPath + "/StreamingAssets"; } }
		public static string temporaryCachePath { get { string p = Host.dataPath + "/cache"; Directory.CreateDirectory(p); return p; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return Host.internetReachability; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.example.game";
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Company";
		public static string unityVersion { get { return "5.6.0f3"; } }

		public static void OpenURL(string url) { Host.openedURLs.Add(url); }
		public static void Quit() { Messages.SendToAll("OnApplicationQuit", null); Host.quitRequested = true; }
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
					else if (p[0] == "f") data[key] = float.Parse(v, CultureInfo.InvariantCulture);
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
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(FilePath, b.ToString());
		}
		public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Data[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Data[key] = value; Save(); }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
		public static void DeleteAll() { Data.Clear(); Save(); }
	}

	public class Logger
	{
		public bool logEnabled = true;
		public LogType filterLogType = LogType.Log;
		public void Log(object message) { Debug.Log(message); }
		public void LogWarning(string tag, object message) { Debug.LogWarning(tag + ": " + message); }
		public void LogError(string tag, object message) { Debug.LogError(tag + ": " + message); }
		public void LogException(Exception exception) { Debug.LogException(exception); }
	}

	// Messages go to Host.log while logger.logEnabled; debug lines to Host.debugLines.
	public static class Debug
	{
		static readonly Logger s_Logger = new Logger();
		public static Logger logger { get { return s_Logger; } }
		public static Logger unityLogger { get { return s_Logger; } }
		public static bool isDebugBuild { get { return Host.isDebugBuild; } }

		static void Write(string line)
		{
			if (!s_Logger.logEnabled) return;
			Host.log.Add(line);
			if (Host.log.Count > 20000) Host.log.RemoveRange(0, 5000);
			if (Host.echoLog) Console.WriteLine(line);
		}
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Write(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write("Warning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Write("Error: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void Assert(bool condition) { if (!condition) Write("Assert: assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write("Assert: " + Text(message)); }

		public static void DrawLine(Vector3 start, Vector3 end) { DrawLine(start, end, Color.white, 0f, true); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { DrawLine(start, end, color, 0f, true); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { DrawLine(start, end, color, duration, true); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
		{
			Host.debugLines.Add(new Host.DebugLine { start = start, end = end, color = color, duration = duration, time = Time.time });
		}
		public static void DrawRay(Vector3 start, Vector3 dir) { DrawLine(start, start + dir); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { DrawLine(start, start + dir, color); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { DrawLine(start, start + dir, color, duration); }
	}

	// A request fetched in the background (http/https) or read at once (file://); a coroutine yielding it waits until isDone.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly object sync = new object();
		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		Texture2D m_Texture;

		public string url { get; private set; }
		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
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
					Dictionary<string, string> hs = new Dictionary<string, string>();
					foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					hs["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					lock (sync)
					{
						m_Bytes = body;
						m_Headers = hs;
						if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e) { lock (sync) m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
			finally { m_Done = true; }
		}

		public bool isDone { get { return m_Done; } }
		public override bool keepWaiting { get { return !m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public float uploadProgress { get { return m_Done ? 1f : 0f; } }
		public string error { get { if (!m_Done) return null; lock (sync) return m_Error; } }
		public byte[] bytes { get { if (!m_Done) return new byte[0]; lock (sync) return m_Bytes; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get { if (!m_Done) return new Dictionary<string, string>(); lock (sync) return m_Headers; } }
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null) { m_Texture = new Texture2D(2, 2); m_Texture.LoadImage(bytes); }
				return m_Texture;
			}
		}
		public void Dispose() { }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
		readonly string boundary = "host-" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			files.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> { { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"" } };
			}
		}
		// Url-encoded fields, or multipart when binary data was added.
		public byte[] data
		{
			get
			{
				if (files.Count == 0)
				{
					List<string> parts = new List<string>();
					foreach (KeyValuePair<string, string> f in fields) parts.Add(WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value));
					return Encoding.UTF8.GetBytes(string.Join("&", parts));
				}
				MemoryStream m = new MemoryStream();
				void W(string s) { byte[] b = Encoding.UTF8.GetBytes(s); m.Write(b, 0, b.Length); }
				foreach (KeyValuePair<string, string> f in fields)
					W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in files)
				{
					W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
					m.Write(f.data, 0, f.data.Length);
					W("\r\n");
				}
				W("--" + boundary + "--\r\n");
				return m.ToArray();
			}
		}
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
		public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Record(methodName, args)); }
		// A string field answers its own qualified name (e.g. "android.content.Intent.ACTION_SEND").
		public T Get<T>(string fieldName) { string t = className + "." + fieldName; Host.androidCalls.Add(t); return typeof(T) == typeof(string) ? (T)(object)t : Result<T>(t); }
		public void Set<T>(string fieldName, T value) { Host.androidCalls.Add(className + "." + fieldName + " = " + Args(new object[] { value })); }
		public T GetStatic<T>(string fieldName) { return Get<T>(fieldName); }
		public void SetStatic<T>(string fieldName, T value) { Set(fieldName, value); }
		public void Dispose() { }
		public override string ToString() { return className; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, false, null) { Host.androidCalls.Add("class " + className); }
	}
}
