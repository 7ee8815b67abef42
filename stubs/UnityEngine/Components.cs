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
	}

	// Plays nothing; isPlaying follows the clip's length in unscaled time (a clip of length 0 ends the next frame).
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		bool playing;
		float startTime, oneShotEnd = -1f;
		int startFrame = -1;
		// Host side: the last clip PlayOneShot played and its volume scale.
		public AudioClip lastOneShot { get; private set; }
		public float lastOneShotVolume { get; private set; }

		static float Duration(AudioClip c) { return c ? c.length : 0f; }
		public bool isPlaying
		{
			get
			{
				if (Time.unscaledTime < oneShotEnd || Time.frameCount == startFrame) return true;
				return playing && clip && (loop || Time.unscaledTime - startTime < Duration(clip));
			}
		}
		bool CanPlay { get { return enabled && gameObject.activeInHierarchy; } }
		public void Play()
		{
			if (!CanPlay) return;
			playing = true;
			startTime = Time.unscaledTime;
			startFrame = Time.frameCount;
		}
		public void PlayOneShot(AudioClip c, float volumeScale)
		{
			if (!CanPlay || !c) return;
			oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + Duration(c));
			lastOneShot = c;
			lastOneShotVolume = volumeScale;
			startFrame = Time.frameCount;
		}
		public void Stop() { playing = false; oneShotEnd = -1f; startFrame = -1; }
	}

	public enum AnimatorControllerParameterType { Int, Trigger }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
	}

	public struct AnimatorStateInfo
	{
		internal int shortNameHash, fullPathHash;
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
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
	}

	// No controller asset: parameters are plain values; states change by the host's transitions
	// (AddTransition), which are instant. The host calls HostUpdate once a frame for enabled animators.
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
		string state;

		public bool isInitialized { get { return enabled && gameObject.activeInHierarchy; } }

		// Unity's hash of a state or parameter name: CRC-32 of its characters.
		public static int StringToHash(string name)
		{
			byte[] b = new byte[(name ?? "").Length];
			for (int i = 0; i < b.Length; i++) b[i] = (byte)name[i];
			return (int)Texture2D.Crc32(b, 0, b.Length);
		}

		// Host side: declare a parameter, a state (no one reads a state's time, so its length is not kept),
		// an instant transition from any state taken when the parameter equals value (a trigger when set; it
		// is then consumed), a behaviour on one state (or on the state machine when stateName is null).
		public void AddParameter(string name, AnimatorControllerParameterType type) { Index(name, type); }
		public void AddState(string name, float length) { stateNames = Append(stateNames, name); }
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
		protected internal override void OnCloned() { behaviours = System.Array.ConvertAll(behaviours, b => Instantiate(b)); }
		static T[] Append<T>(T[] a, T item)
		{
			T[] b = new T[a.Length + 1];
			a.CopyTo(b, 0);
			b[a.Length] = item;
			return b;
		}

		public AnimatorControllerParameter[] parameters
		{
			get { return System.Array.ConvertAll(param, p => new AnimatorControllerParameter { name = p.name, type = p.type }); }
		}

		// Index of the named parameter, declared with the given type when new.
		int Index(string name, AnimatorControllerParameterType type)
		{
			int i = System.Array.FindIndex(param, q => q.name == name);
			if (i < 0) { param = Append(param, new Param { name = name, type = type }); i = param.Length - 1; }
			return i;
		}
		void SetAt(int i, float v)
		{
			if (i < 0) return;
			param = (Param[])param.Clone();
			param[i].value = v;
		}

		public void SetTrigger(string name) { SetAt(Index(name, AnimatorControllerParameterType.Trigger), 1f); }
		public void ResetTrigger(string name) { SetAt(Index(name, AnimatorControllerParameterType.Trigger), 0f); }
		public void SetInteger(string name, int v) { SetAt(Index(name, AnimatorControllerParameterType.Int), v); }
		public int GetInteger(string name) { int i = System.Array.FindIndex(param, q => q.name == name); return i >= 0 ? (int)param[i].value : 0; }

		public bool IsInTransition(int layerIndex) { return false; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(state); }
		static AnimatorStateInfo Info(string s)
		{
			return new AnimatorStateInfo { shortNameHash = StringToHash(s ?? ""), fullPathHash = StringToHash("Base Layer." + (s ?? "")) };
		}

		void Play(string stateName)
		{
			bool fresh = state == null;
			if (!fresh)
			{
				AnimatorStateInfo old = Info(state);
				for (int i = 0; i < behaviours.Length; i++) if (On(i, state)) behaviours[i].OnStateExit(this, old, 0);
			}
			state = stateName;
			AnimatorStateInfo info = Info(state);
			for (int i = 0; i < behaviours.Length; i++)
			{
				if (fresh && behaviourStates[i] == null) behaviours[i].OnStateMachineEnter(this, StringToHash("Base Layer"));
				if (On(i, state)) behaviours[i].OnStateEnter(this, info, 0);
			}
		}

		// Enters the default state (the first one added), then takes any transition whose condition holds.
		internal void HostUpdate()
		{
			if (!isInitialized) return;
			if (state == null && stateNames.Length > 0) Play(stateNames[0]);
			foreach (Transition t in transitions)
			{
				int i = System.Array.FindIndex(param, q => q.name == t.parameter);
				if (i < 0 || param[i].value != t.value || t.to == state) continue;
				if (param[i].type == AnimatorControllerParameterType.Trigger) SetAt(i, 0f);
				Play(t.to);
				break;
			}
		}
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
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
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, name = texture ? texture.name : "" };
		}
	}

	public class Font : Object { }

	// Properties by name; colours not set read as white, as a shader's default tint.
	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();

		public Material() { }
		public Material(Material source)
		{
			if (source == null) return;
			props = new Dictionary<string, object>(source.props);
			name = source.name;
		}

		T Get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T t ? t : fallback; }
		// The table is replaced on each change, so a field-by-field copy of this material stays apart.
		void Set(string key, object v) { props = new Dictionary<string, object>(props) { [key] = v }; }
		public void SetColor(string key, Color c) { Set(key, c); }
		public Color GetColor(string key) { return Get(key, Color.white); }
		public void SetTexture(string key, Texture t) { Set(key, t); }
		public Texture GetTexture(string key) { return Get<Texture>(key, null); }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		// Arrays are replaced, never changed in place, so copies made by Instantiate stay apart.
		Material[] mats = new Material[0];
		// The per-renderer copies made by material (Unity's instancing on first use).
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
		public Material material { get { return Instance(0); } }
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
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public void Clear() { }   // no trail is drawn, so there is nothing to clear
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
	}
}
