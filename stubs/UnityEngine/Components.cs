// Part of a stand-in for the Unity engine (UnityEngine): own code written from the game's calls, not Unity's.
// Audio, animation, rendering and asset types, kept as plain state with the timing the game reads back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; set by the host when it makes a clip.
		public float length { get; set; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1f;
	}

	// Plays nothing; isPlaying follows the clip's length in unscaled time (a clip of length 0 ends the next frame).
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		bool playing, paused;
		float startTime, pausedAt, oneShotEnd = -1f;
		int startFrame = -1;
		// Host side: the last clip PlayOneShot played and its volume scale.
		public AudioClip lastOneShot { get; private set; }
		public float lastOneShotVolume { get; private set; }

		float Duration(AudioClip c) { return c ? c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f) : 0f; }
		float Now { get { return paused ? pausedAt : Time.unscaledTime; } }
		public float time
		{
			get { return playing ? Mathf.Repeat(Now - startTime, Mathf.Max(Duration(clip), 1e-6f)) * Mathf.Abs(pitch) : 0f; }
			set { startTime = Now - value / Mathf.Max(Mathf.Abs(pitch), 0.01f); }
		}
		public bool isPlaying
		{
			get
			{
				if (paused) return false;
				if (Time.unscaledTime < oneShotEnd || Time.frameCount == startFrame) return true;
				return playing && clip && (loop || Time.unscaledTime - startTime < Duration(clip));
			}
		}
		bool CanPlay { get { return enabled && gameObject.activeInHierarchy; } }
		public void Play()
		{
			if (!CanPlay) return;
			playing = true;
			paused = false;
			startTime = Time.unscaledTime;
			startFrame = Time.frameCount;
		}
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale)
		{
			if (!CanPlay || !c) return;
			oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + Duration(c));
			lastOneShot = c;
			lastOneShotVolume = volumeScale;
			startFrame = Time.frameCount;
		}
		public void Stop() { playing = paused = false; oneShotEnd = -1f; startFrame = -1; }
		public void Pause() { if (!paused) { paused = true; pausedAt = Time.unscaledTime; } }
		public void UnPause()
		{
			if (!paused) return;
			paused = false;
			float gap = Time.unscaledTime - pausedAt;
			startTime += gap;
			if (oneShotEnd >= 0f) oneShotEnd += gap;
		}
	}

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;
		public int nameHash { get { return Animator.StringToHash(name); } }
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash, fullPathHash;
		public float normalizedTime, length, speed;
		public bool loop;
		public int nameHash { get { return fullPathHash; } }
		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return h == shortNameHash || h == fullPathHash;
		}
	}

	// Base of the state behaviours the host attaches to an Animator.
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	// No controller asset: parameters are plain values; states change by Play or by the host's transitions
	// (AddTransition), which are instant. The host calls HostUpdate(dt) once a frame for enabled animators.
	public class Animator : Behaviour
	{
		struct Param { public string name; public AnimatorControllerParameterType type; public float value; }
		struct Transition { public string to, parameter; public float value; }

		public float speed = 1f;
		// Arrays are replaced on every change, never changed in place, so copies made by Instantiate stay apart.
		Param[] param = new Param[0];
		Transition[] transitions = new Transition[0];
		StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
		// The state each behaviour sits on; null: on the state machine (every state, and its enter).
		string[] behaviourStates = new string[0];
		string[] stateNames = new string[0];
		float[] stateLengths = new float[0];
		string state;
		float stateTime;

		public bool isInitialized { get { return enabled && gameObject.activeInHierarchy; } }

		// Unity's hash of a state or parameter name: CRC-32 of its characters.
		public static int StringToHash(string name)
		{
			byte[] b = new byte[(name ?? "").Length];
			for (int i = 0; i < b.Length; i++) b[i] = (byte)name[i];
			return (int)Texture2D.Crc32(b, 0, b.Length);
		}

		// Host side: declare a parameter, a state's length in seconds, an instant transition from any
		// state taken when the parameter equals value (a trigger when set; it is then consumed), a behaviour
		// on one state (or on the state machine when stateName is null).
		public void AddParameter(string name, AnimatorControllerParameterType type) { Index(name, type); }
		public void AddState(string name, float length)
		{
			stateNames = Append(stateNames, name);
			stateLengths = Append(stateLengths, length);
		}
		public void AddTransition(string toState, string parameter, float value = 1f)
		{
			transitions = Append(transitions, new Transition { to = toState, parameter = parameter, value = value });
		}
		public void AddBehaviour(StateMachineBehaviour b, string stateName = null)
		{
			behaviours = Append(behaviours, b);
			behaviourStates = Append(behaviourStates, stateName);
		}
		bool On(int i, string s) { return behaviourStates[i] == null || behaviourStates[i] == s; }
		// A copy made by Instantiate gets its own behaviours, as each Unity animator has.
		protected internal override void OnCloned(Component original) { behaviours = System.Array.ConvertAll(behaviours, b => Instantiate(b)); }
		public T GetBehaviour<T>() where T : StateMachineBehaviour { return System.Array.Find(behaviours, b => b is T) as T; }
		static T[] Append<T>(T[] a, T item)
		{
			T[] b = new T[a.Length + 1];
			a.CopyTo(b, 0);
			b[a.Length] = item;
			return b;
		}

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				return System.Array.ConvertAll(param, p => new AnimatorControllerParameter
				{
					name = p.name, type = p.type, defaultFloat = p.value, defaultInt = (int)p.value, defaultBool = p.value != 0f
				});
			}
		}
		public int parameterCount { get { return param.Length; } }

		int Find(int hash) { return System.Array.FindIndex(param, p => StringToHash(p.name) == hash); }
		// Index of the named parameter, declared with the given type when new.
		int Index(string name, AnimatorControllerParameterType type)
		{
			int i = System.Array.FindIndex(param, q => q.name == name);
			if (i < 0) { param = Append(param, new Param { name = name, type = type }); i = param.Length - 1; }
			return i;
		}
		float Value(int hash) { int i = Find(hash); return i >= 0 ? param[i].value : 0f; }
		void SetAt(int i, float v)
		{
			if (i < 0) return;
			param = (Param[])param.Clone();
			param[i].value = v;
		}
		void SetValue(int hash, float v) { SetAt(Find(hash), v); }

		public void SetTrigger(string name) { SetAt(Index(name, AnimatorControllerParameterType.Trigger), 1f); }
		public void ResetTrigger(string name) { SetAt(Index(name, AnimatorControllerParameterType.Trigger), 0f); }
		public void SetBool(string name, bool v) { SetAt(Index(name, AnimatorControllerParameterType.Bool), v ? 1f : 0f); }
		public void SetInteger(string name, int v) { SetAt(Index(name, AnimatorControllerParameterType.Int), v); }
		public void SetFloat(string name, float v) { SetAt(Index(name, AnimatorControllerParameterType.Float), v); }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public void SetTrigger(int hash) { SetValue(hash, 1f); }
		public void ResetTrigger(int hash) { SetValue(hash, 0f); }
		public void SetBool(int hash, bool v) { SetValue(hash, v ? 1f : 0f); }
		public void SetInteger(int hash, int v) { SetValue(hash, v); }
		public void SetFloat(int hash, float v) { SetValue(hash, v); }
		public bool GetBool(int hash) { return Value(hash) != 0f; }
		public int GetInteger(int hash) { return (int)Value(hash); }
		public float GetFloat(int hash) { return Value(hash); }

		public bool IsInTransition(int layerIndex) { return false; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(state); }
		AnimatorStateInfo Info(string s)
		{
			int k = s == null ? -1 : System.Array.IndexOf(stateNames, s);
			float len = k >= 0 ? stateLengths[k] : 1f;
			return new AnimatorStateInfo
			{
				shortNameHash = StringToHash(s ?? ""), fullPathHash = StringToHash("Base Layer." + (s ?? "")),
				length = len, speed = speed, normalizedTime = stateTime / Mathf.Max(len, 1e-6f)
			};
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			bool fresh = state == null;
			if (!fresh)
			{
				AnimatorStateInfo old = Info(state);
				for (int i = 0; i < behaviours.Length; i++) if (On(i, state)) behaviours[i].OnStateExit(this, old, 0);
			}
			state = stateName;
			stateTime = Mathf.Max(0f, normalizedTime) * Info(state).length;
			AnimatorStateInfo info = Info(state);
			for (int i = 0; i < behaviours.Length; i++)
			{
				if (fresh && behaviourStates[i] == null) behaviours[i].OnStateMachineEnter(this, StringToHash("Base Layer"));
				if (On(i, state)) behaviours[i].OnStateEnter(this, info, 0);
			}
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			foreach (string s in stateNames)
			{
				if (StringToHash(s) == stateNameHash) { Play(s, layer, normalizedTime); return; }
			}
			foreach (Transition t in transitions)
			{
				if (StringToHash(t.to) == stateNameHash) { Play(t.to, layer, normalizedTime); return; }
			}
		}

		// Enters the default state, takes any transition whose condition holds, advances the state's time and updates the behaviours.
		internal void HostUpdate(float dt)
		{
			if (!isInitialized) return;
			// The first frame enters the default state: the first one added.
			if (state == null && stateNames.Length > 0) Play(stateNames[0]);
			foreach (Transition t in transitions)
			{
				int i = System.Array.FindIndex(param, q => q.name == t.parameter);
				if (i < 0 || param[i].value != t.value || t.to == state) continue;
				if (param[i].type == AnimatorControllerParameterType.Trigger) SetAt(i, 0f);
				Play(t.to);
				break;
			}
			if (state == null) return;
			stateTime += dt * speed;
			AnimatorStateInfo info = Info(state);
			for (int i = 0; i < behaviours.Length; i++) if (On(i, state)) behaviours[i].OnStateUpdate(this, info, 0);
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] png;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Accepts PNG or JPEG bytes and takes the image size from their headers.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
				png = (byte[])data.Clone();
				return true;
			}
			png = null;
			if (data[0] != 0xFF || data[1] != 0xD8) return false;
			// JPEG: walk the segments to a start-of-frame marker.
			for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
			{
				int m = data[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					height = BigEndian(data, i + 5, 2);
					width = BigEndian(data, i + 7, 2);
					break;
				}
			}
			return true;
		}
		static int BigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
			return v;
		}
		public void Apply() { }

		// The PNG it was loaded from, or a PNG of its size with transparent pixels (no pixel data is kept).
		public byte[] EncodeToPNG()
		{
			if (png != null) return (byte[])png.Clone();
			var raw = new System.IO.MemoryStream();
			using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			var o = new System.IO.MemoryStream();
			o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			PutBigEndian(ihdr, 0, width);
			PutBigEndian(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr);
			Chunk(o, "IDAT", raw.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}
		static void Chunk(System.IO.Stream o, string type, byte[] data)
		{
			byte[] b = new byte[12 + data.Length];
			PutBigEndian(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			PutBigEndian(b, 8 + data.Length, (int)Crc32(b, 4, 4 + data.Length));
			o.Write(b, 0, b.Length);
		}
		static void PutBigEndian(byte[] d, int at, int v) { for (int i = 0; i < 4; i++) d[at + i] = (byte)(v >> (24 - 8 * i)); }
		internal static uint Crc32(byte[] d, int at, int n)
		{
			uint crc = 0xFFFFFFFFu;
			for (int i = at; i < at + n; i++)
			{
				crc ^= d[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return ~crc;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture ? texture.name : "" };
		}
	}

	public class Font : Object { }

	// Properties by name; colours not set read as white, as a shader's default tint.
	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		public string shaderName = "Standard";

		public Material() { }
		public Material(Material source)
		{
			if (source == null) return;
			props = new Dictionary<string, object>(source.props);
			shaderName = source.shaderName;
			name = source.name;
		}

		T Get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T t ? t : fallback; }
		// The table is replaced on each change, so a field-by-field copy of this material stays apart.
		void Set(string key, object v) { props = new Dictionary<string, object>(props) { [key] = v }; }
		public bool HasProperty(string key) { return props.ContainsKey(key); }
		public void SetColor(string key, Color c) { Set(key, c); }
		public Color GetColor(string key) { return Get(key, Color.white); }
		public void SetFloat(string key, float f) { Set(key, f); }
		public float GetFloat(string key) { return Get(key, 0f); }
		public void SetInt(string key, int i) { Set(key, (float)i); }
		public int GetInt(string key) { return (int)GetFloat(key); }
		public void SetTexture(string key, Texture t) { Set(key, t); }
		public Texture GetTexture(string key) { return Get<Texture>(key, null); }
		public void SetTextureOffset(string key, Vector2 o) { Set(key + "_ST.offset", o); }
		public Vector2 GetTextureOffset(string key) { return Get(key + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string key, Vector2 s) { Set(key + "_ST.scale", s); }
		public Vector2 GetTextureScale(string key) { return Get(key + "_ST.scale", Vector2.one); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public int[] triangles = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		// Arrays are replaced, never changed in place, so copies made by Instantiate stay apart.
		Material[] mats = new Material[0];
		// The per-renderer copies made by material/materials (Unity's instancing on first use).
		Material[] instances = new Material[0];

		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = value != null ? (Material[])value.Clone() : new Material[0]; }
		}
		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { Material[] m = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; m[0] = value; mats = m; }
		}
		public Material material
		{
			get { return Instance(0); }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get { Material[] m = new Material[mats.Length]; for (int i = 0; i < m.Length; i++) m[i] = Instance(i); return m; }
			set { sharedMaterials = value; }
		}
		Material Instance(int i)
		{
			if (i >= mats.Length) return null;
			Material m = mats[i];
			if (m == null || (i < instances.Length && m == instances[i])) return m;
			Material[] inst = new Material[mats.Length];
			System.Array.Copy(instances, inst, Mathf.Min(instances.Length, inst.Length));
			inst[i] = new Material(m) { name = m.name + " (Instance)" };
			instances = inst;
			Material[] copy = (Material[])mats.Clone();
			copy[i] = inst[i];
			mats = copy;
			return inst[i];
		}
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		// World bounds of the mesh on this object, or of a unit cube when there is none.
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Vector3[] v = mf && mf.sharedMesh ? mf.sharedMesh.vertices : new Vector3[0];
				if (v.Length == 0)
				{
					v = new Vector3[8];
					for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
				}
				Bounds b = new Bounds(transform.TransformPoint(v[0]), Vector3.zero);
				foreach (Vector3 p in v) b.Encapsulate(transform.TransformPoint(p));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time = 5f, startWidth = 1f, endWidth;
		public bool emitting = true;
		// Times at which the trail was last cleared (for a host that checks it).
		public int clearCount { get; private set; }
		public void Clear() { clearCount++; }
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public int fontSize = 14;
	}
}
