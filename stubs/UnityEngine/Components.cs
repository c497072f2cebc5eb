// Stand-in for Unity: the engine's components and assets as plain state (no drawing, no sound, no physics simulation):
// Camera, Renderer, Collider, Physics.Raycast, Light, Material, textures, audio, animation, particles, TextMesh, TextAsset, Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 64, height = 64;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D() { }
	}
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}
	public class MovieTexture : Texture
	{
		public bool loop, isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}
	public class Font : Object { }
	public class Mesh : Object { public Bounds bounds; }

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset = Vector2.zero, mainTextureScale = Vector2.one;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader; mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
			colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats); textures = new Dictionary<string, Texture>(source.textures);
		}
		public Material() { }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string property, Color value) { colors[property] = value; }
		public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { float f; floats.TryGetValue(property, out f); return f; }
		public void SetTexture(string property, Texture value) { if (property == "_MainTex") mainTexture = value; else textures[property] = value; }
		public Texture GetTexture(string property) { Texture t; return property == "_MainTex" ? mainTexture : textures.TryGetValue(property, out t) ? t : null; }
		internal Material Copy() { return new Material(this) { name = name + " (Instance)" }; }
	}

	public class Renderer : Component
	{
		internal bool enabledField = true;
		public bool enabled { get { return enabledField; } set { enabledField = value; } }
		public Material sharedMaterial;
		[NonSerialized] bool ownMaterial;
		/// <summary>The renderer's own copy of its material, made on first use (as Unity).</summary>
		public Material material
		{
			get
			{
				if (!ownMaterial && sharedMaterial != null) { sharedMaterial = sharedMaterial.Copy(); ownMaterial = true; }
				else if (sharedMaterial == null) { sharedMaterial = new Material(); ownMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = false; }
		}
		public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
		/// <summary>The transform's scaled unit box.</summary>
		public Bounds bounds { get { return new Bounds(transform.position, Abs(transform.lossyScale)); } }
		public bool isVisible { get { return enabledField && gameObject.activeInHierarchy; } }
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
	public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

	public class Collider : Component
	{
		internal bool enabledField = true;
		public bool enabled { get { return enabledField; } set { enabledField = value; } }
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Renderer.Abs(transform.lossyScale)); } }
		internal virtual bool IntersectRay(Ray ray, out float distance) { return bounds.IntersectRay(ray, out distance); }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Renderer.Abs(Vector3.Scale(transform.lossyScale, size))); } }
		/// <summary>Added to an object with a mesh, the box fits the mesh (a quad's box is flat).</summary>
		internal void FitMesh()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null || filter.sharedMesh == null) return;
			center = filter.sharedMesh.bounds.center;
			size = filter.sharedMesh.bounds.size;
		}
		/// <summary>The box turns with its transform.</summary>
		internal override bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 half = Renderer.Abs(Vector3.Scale(transform.lossyScale, size)) * 0.5f, p = transform.TransformPoint(center) - ray.origin;
			Vector3[] axes = { transform.right, transform.up, transform.forward };
			float tmin = 0, tmax = float.MaxValue;
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				float e = Vector3.Dot(axes[i], p), f = Vector3.Dot(axes[i], ray.direction);
				if (Mathf.Abs(f) < 1e-8f) { if (Mathf.Abs(e) > half[i]) return false; continue; }
				float t1 = (e - half[i]) / f, t2 = (e + half[i]) / f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			distance = tmin;
			return true;
		}
	}
	public class MeshCollider : Collider { }
	public class SphereCollider : Collider { public float radius = 0.5f; }

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
		/// <summary>Against enabled colliders (a box turned with its transform, others by their world bounds), layer mask respected; the nearest hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			float best = distance;
			bool found = false;
			foreach (GameObject go in PlayerLoop.SceneObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
				{
					Collider col = c as Collider;
					float d;
					if (col == null || col.destroyed || !col.enabledField || !col.IntersectRay(ray, out d) || d > best) continue;
					if (found && d == best) continue;
					best = d; found = true;
					hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = col };
				}
			}
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, DefaultRaycastLayers); }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
		public bool orthographic;
		public float orthographicSize = 5;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		static Camera found;
		bool IsMain { get { return !destroyed && enabledField && go.tag == "MainCamera" && go.activeInHierarchy; } }
		/// <summary>The enabled camera tagged MainCamera (the last one found, while it still is).</summary>
		public static Camera main
		{
			get
			{
				if (found != null && found.IsMain) return found;
				foreach (GameObject go in PlayerLoop.SceneObjects())
					foreach (Component c in go.components)
						if (c is Camera && ((Camera)c).IsMain) return found = (Camera)c;
				return null;
			}
		}
		public static Camera current { get { return main; } }

		float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = transform.InverseTransformDirection(p - transform.position);
			float nx, ny;
			if (orthographic) { nx = v.x / (orthographicSize * aspect); ny = v.y / orthographicSize; }
			else
			{
				float z = Mathf.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
				nx = v.x / (z * TanHalf * aspect); ny = v.y / (z * TanHalf);
			}
			return new Vector3((nx + 1) * 0.5f * Screen.width, (ny + 1) * 0.5f * Screen.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			float nx = s.x / Screen.width * 2 - 1, ny = s.y / Screen.height * 2 - 1;
			if (orthographic)
				return new Ray(transform.position + transform.TransformDirection(new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane)), transform.forward);
			Vector3 dir = transform.TransformDirection(new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1));
			return new Ray(transform.position, dir);
		}

		/// <summary>The world point at distance s.z in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float nx = s.x / Screen.width * 2 - 1, ny = s.y / Screen.height * 2 - 1;
			Vector3 local = orthographic
				? new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, s.z)
				: new Vector3(nx * TanHalf * aspect * s.z, ny * TanHalf * s.z, s.z);
			return transform.position + transform.TransformDirection(local);
		}
	}

	public enum LightType { Spot, Directional, Point }
	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1, range = 10;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
		public int fontSize;
		public float characterSize = 1;
		public TextAnchor anchor;
		public Font font;
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	public class AudioClip : Object
	{
		/// <summary>Seconds (set by the example; one second when unset).</summary>
		public float length = 1;
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1;
		float volumeField = 1;
		/// <summary>Clamped to 0..1, as Unity does.</summary>
		public float volume { get { return volumeField; } set { volumeField = Mathf.Clamp01(value); } }
		public bool loop, mute, playOnAwake = true, ignoreListenerVolume;
		public float minDistance = 1, maxDistance = 500;
		public AudioRolloffMode rolloffMode;
		public float time;
		[NonSerialized] bool playing;
		/// <summary>The clips that PlayOneShot started, with the time each has left.</summary>
		[NonSerialized] List<KeyValuePair<AudioClip, float>> shots = new List<KeyValuePair<AudioClip, float>>();
		public bool isPlaying { get { return playing || shots.Count > 0; } }
		void Awake() { if (playOnAwake && clip != null) Play(); }
		public void Play() { playing = clip != null; time = 0; }
		public void Play(ulong delay) { Play(); }
		public void Stop() { playing = false; time = 0; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) shots.Add(new KeyValuePair<AudioClip, float>(c, c.length)); }
		internal void Advance(float dt)
		{
			if (playing && clip != null)
			{
				time += dt * Mathf.Abs(pitch);
				if (time >= clip.length)
				{
					if (loop) time = Mathf.Repeat(time, Mathf.Max(clip.length, 1e-3f));
					else { playing = false; time = 0; }
				}
			}
			for (int i = shots.Count - 1; i >= 0; i--)
			{
				float left = shots[i].Value - dt;
				if (left <= 0) shots.RemoveAt(i); else shots[i] = new KeyValuePair<AudioClip, float>(shots[i].Key, left);
			}
		}
	}
	public class AudioListener : Behaviour { public static float volume = 1; }

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationClip : Object
	{
		/// <summary>Seconds (set by the example; one second when unset).</summary>
		public float length = 1;
		public WrapMode wrapMode;
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent e) { events.Add(e); }
	}

	/// <summary>A call that the clip makes on its object's scripts when its time passes (held by the clip asset).</summary>
	public class AnimationEvent
	{
		public float time, floatParameter;
		public int intParameter;
		public string functionName, stringParameter;

		/// <summary>Sends it to the scripts of the object: the parameter that each method takes, or none.</summary>
		internal void Send(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				System.Reflection.MethodInfo m = c is MonoBehaviour ? Messages.Find(c.GetType(), functionName, 1) : null;
				if (m == null || c.destroyed) continue;
				Type p = m.GetParameters().Length == 0 ? null : m.GetParameters()[0].ParameterType;
				object arg = p == typeof(string) ? stringParameter : p == typeof(float) ? floatParameter : p == typeof(int) ? (object)intParameter : this;
				try { m.Invoke(c, p == null ? null : new[] { arg }); }
				catch (System.Reflection.TargetInvocationException e) { PlayerLoop.Report(e.InnerException ?? e); }
			}
		}
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1, weight;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
		public static implicit operator bool(AnimationState s) { return s != null; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		/// <summary>The clips of the inspector (the example sets them; AddClip adds more).</summary>
		public AnimationClip[] clips = new AnimationClip[0];
		[NonSerialized] List<AnimationState> states;
		[NonSerialized] List<string> queue = new List<string>();

		List<AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new List<AnimationState>();
					if (clip != null) AddClip(clip, clip.name);
					foreach (AnimationClip c in clips) if (c != null) AddClip(c, c.name);
				}
				return states;
			}
		}
		void Awake() { if (playAutomatically && clip != null) Play(); }

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
		public int GetClipCount() { return States.Count; }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

		public void AddClip(AnimationClip c, string newName)
		{
			if (c == null) return;
			AnimationState s = this[newName];
			if (s == null) { s = new AnimationState { name = newName }; States.Add(s); }
			if (newName == c.name && Array.IndexOf(clips, c) < 0) { Array.Resize(ref clips, clips.Length + 1); clips[clips.Length - 1] = c; }
			s.clip = c;
			s.wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode;
		}
		public void RemoveClip(string name) { States.RemoveAll(s => s.name == name); }
		public void RemoveClip(AnimationClip c) { States.RemoveAll(s => s.clip == c); }

		public bool isPlaying { get { return States.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name, PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return clip != null && Play(clip.name, mode); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		/// <summary>Plays the state at once; it does not rewind if it is already playing.</summary>
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null) { Debug.Log("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState o in States)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) Stop(o);
			if (!s.enabled) s.time = s.speed < 0 ? s.length : 0;
			s.enabled = true;
			s.weight = 1;
			return true;
		}
		public void CrossFade(string name) { Play(name, PlayMode.StopSameLayer); }
		public void CrossFade(string name, float fadeLength) { Play(name, PlayMode.StopSameLayer); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name, mode); }

		public AnimationState PlayQueued(string name) { return PlayQueued(name, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string name, QueueMode queueMode)
		{
			AnimationState s = this[name];
			if (s == null) return null;
			if (queueMode == QueueMode.PlayNow || !isPlaying) Play(name);
			else queue.Add(name);
			return s;
		}
		public AnimationState CrossFadeQueued(string name) { return PlayQueued(name); }
		public AnimationState CrossFadeQueued(string name, float fadeLength) { return PlayQueued(name); }
		public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queueMode) { return PlayQueued(name, queueMode); }

		public void Stop() { foreach (AnimationState s in States) Stop(s); queue.Clear(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) Stop(s); }
		void Stop(AnimationState s) { s.enabled = false; s.time = 0; s.weight = 0; }

		/// <summary>Advances the playing states; a state that does not loop stops after its length, then the queue goes on.</summary>
		internal void Advance(float dt)
		{
			if (!enabledField) return;
			foreach (AnimationState s in States.ToArray())
			{
				if (!s.enabled) continue;
				float from = s.time;
				s.time += dt * s.speed;
				foreach (AnimationEvent e in s.clip.events.ToArray())
					if (s.speed >= 0 && ((from < e.time || from == 0 && e.time == 0) && e.time <= s.time || from < e.time + s.length && e.time + s.length <= s.time)) e.Send(go);
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				bool ended = s.speed >= 0 ? s.time >= s.length : s.time <= 0;
				if (!ended) continue;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong) s.time = Mathf.Repeat(s.time, Mathf.Max(s.length, 1e-3f));
				else if (mode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0, s.length);
				else Stop(s);
			}
			if (queue.Count > 0 && !isPlaying)
			{
				string next = queue[0];
				queue.RemoveAt(0);
				Play(next);
			}
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true, loop = true, playOnAwake = true;
		public float emissionRate = 10, startSize = 1, startSpeed = 5, startLifetime = 5, duration = 5;
		public Color startColor = Color.white;
		public int particleCount { get; private set; }
		public bool isPlaying { get; private set; } = true;
		public bool isStopped { get { return !isPlaying; } }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void Clear() { particleCount = 0; }
		public void Emit(int count) { particleCount += count; }
		/// <summary>Fast-forwards the system: it plays from there.</summary>
		public void Simulate(float t) { isPlaying = true; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true, enabled = true;
		public float minEmission = 10, maxEmission = 10, minSize = 0.1f, maxSize = 0.1f;
		public int particleCount { get; private set; }
		public void Emit() { particleCount++; }
		public void Emit(int count) { particleCount += count; }
		public void ClearParticles() { particleCount = 0; }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	/// <summary>Editor drawing: nothing is drawn here.</summary>
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	/// <summary>Resources paths are case-insensitive, as Unity's are.</summary>
	public static class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Type[] art = { typeof(Texture), typeof(Texture2D), typeof(Material), typeof(AudioClip), typeof(AnimationClip), typeof(MovieTexture) };

		/// <summary>Registers an asset under its Resources path (what Unity's asset files hold). A GameObject becomes a prefab: kept outside the scene, no messages.</summary>
		public static void Register(string path, Object asset)
		{
			GameObject go = asset is Component ? ((Component)asset).gameObject : asset as GameObject;
			if (go != null) { go.isAsset = true; go.activeSelfField = true; }
			assets[path] = asset;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object found;
			if (assets.TryGetValue(path, out found)) return Match(found, type);
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				TextAsset text = LoadText(path);
				if (text != null) return text;
			}
			if (Array.IndexOf(art, type) >= 0)
			{
				Object blank = type == typeof(Texture) ? new Texture2D() : (Object)Activator.CreateInstance(type);
				blank.name = path.Substring(path.LastIndexOf('/') + 1);
				return blank;
			}
			return null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type)
		{
			List<Object> found = new List<Object>();
			string prefix = path.TrimEnd('/') + "/";
			foreach (KeyValuePair<string, Object> kv in assets)
				if (kv.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || assets.Comparer.Equals(kv.Key, path))
				{
					Object o = Match(kv.Value, type);
					if (o != null) found.Add(o);
				}
			return found.ToArray();
		}

		public static void UnloadAsset(Object asset) { }

		/// <summary>The asset as the type asked for: a prefab gives its component of that type.</summary>
		static Object Match(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset)) return asset;
			GameObject go = asset is Component ? ((Component)asset).gameObject : asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			if (go != null && type == typeof(GameObject)) return go;
			return null;
		}

		/// <summary>A file under Resources next to the game's dll, by its path without the extension.</summary>
		static TextAsset LoadText(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!System.IO.Directory.Exists(dir)) return null;
			foreach (string file in System.IO.Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
			{
				byte[] bytes = System.IO.File.ReadAllBytes(file);
				return new TextAsset { name = Path.GetFileName(path), bytes = bytes, text = new System.Text.UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF') };
			}
			return null;
		}
	}
}
