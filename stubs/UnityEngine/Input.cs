// Stand-in for Unity: Input (set by the example's commands), Screen, Cursor, PlayerPrefs (a file in the working directory),
// QualitySettings, RenderSettings and LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, KeypadEnter,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
	}

	public static class Input
	{
		class State { public int down = -10, until = -10; public float axis = 1; }
		static Dictionary<string, State> buttons = new Dictionary<string, State>();
		static Dictionary<KeyCode, State> keys = new Dictionary<KeyCode, State>();
		static State[] mouse = { new State(), new State(), new State() };
		static GameObject hovered, pressed;

		public static Vector3 mousePosition;

		static bool Held(State s) { int f = PlayerLoop.frameCount; return s != null && s.down <= f && f <= s.until; }
		static bool Down(State s) { return s != null && s.down == PlayerLoop.frameCount; }
		static bool Up(State s) { return s != null && s.until >= s.down && s.until == PlayerLoop.frameCount - 1; }
		static State Button(string name) { State s; buttons.TryGetValue(name, out s); return s; }
		static State Key(KeyCode key) { State s; keys.TryGetValue(key, out s); return s; }

		public static bool GetButton(string name) { return Held(Button(name)); }
		public static bool GetButtonDown(string name) { return Down(Button(name)); }
		public static bool GetButtonUp(string name) { return Up(Button(name)); }
		public static float GetAxis(string name) { State s = Button(name); return Held(s) ? s.axis : 0; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		public static bool GetKey(KeyCode key) { return Held(Key(key)); }
		public static bool GetKeyDown(KeyCode key) { return Down(Key(key)); }
		public static bool GetKeyUp(KeyCode key) { return Up(Key(key)); }
		public static bool GetMouseButton(int button) { return Held(mouse[button]); }
		public static bool GetMouseButtonDown(int button) { return Down(mouse[button]); }
		public static bool GetMouseButtonUp(int button) { return Up(mouse[button]); }

		static IEnumerable<State> All()
		{
			foreach (State s in buttons.Values) yield return s;
			foreach (State s in keys.Values) yield return s;
			foreach (State s in mouse) yield return s;
		}
		public static bool anyKey { get { foreach (State s in All()) if (Held(s)) return true; return false; } }
		public static bool anyKeyDown { get { foreach (State s in All()) if (Down(s)) return true; return false; } }

		// --- set by the example, for the frames that come next ---
		/// <summary>The button is down in the next frame and held for that many frames; GetAxis gives it axis.</summary>
		public static void PressButton(string name, int frames, float axis)
		{
			buttons[name] = new State { down = PlayerLoop.frameCount + 1, until = PlayerLoop.frameCount + frames, axis = axis };
		}
		public static void PressKey(KeyCode key, int frames)
		{
			keys[key] = new State { down = PlayerLoop.frameCount + 1, until = PlayerLoop.frameCount + frames };
			GUI.QueueEvent(new Event { type = EventType.KeyDown, keyCode = key });
		}
		public static void MouseButton(int button, bool down)
		{
			if (down) mouse[button] = new State { down = PlayerLoop.frameCount + 1, until = int.MaxValue };
			else if (mouse[button].until == int.MaxValue) mouse[button].until = PlayerLoop.frameCount;
			if (button == 0) GUI.QueueEvent(new Event { type = down ? EventType.MouseDown : EventType.MouseUp, button = button });
		}

		internal static void BeginFrame() { }
		internal static void EndFrame() { }
		internal static void Reset()
		{
			buttons.Clear(); keys.Clear();
			for (int i = 0; i < mouse.Length; i++) mouse[i] = new State();
			hovered = pressed = null;
			mousePosition = Vector3.zero;
		}

		/// <summary>OnMouseEnter/Over/Exit/Down/Drag/Up to the collider that a ray from the main camera through the mouse hits first.</summary>
		internal static void SendMouseEvents()
		{
			GameObject hit = null;
			Camera cam = Camera.main;
			RaycastHit info;
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(mousePosition), out info)) hit = info.collider.gameObject;
			if (hovered != hit)
			{
				if (hovered) hovered.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
				if (hit) hit.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
				hovered = hit;
			}
			if (hit) hit.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
			if (GetMouseButtonDown(0))
			{
				pressed = hit;
				if (hit) hit.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			}
			else if (GetMouseButton(0) && pressed) pressed.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
			if (GetMouseButtonUp(0) && pressed)
			{
				GameObject p = pressed;
				pressed = null;
				p.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				if (p == hit) p.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool fullScreen;
		public static bool showCursor = true;
		public static bool lockCursor;
		static Resolution R(int w, int h) { return new Resolution { width = w, height = h, refreshRate = 60 }; }
		public static Resolution[] resolutions { get { return new[] { R(800, 600), R(1024, 768), R(1280, 720), R(1280, 1024), R(1366, 768), R(1600, 900), R(1920, 1080) }; } }
		public static Resolution currentResolution { get { return R(1920, 1080); } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		public static void SetResolution(int w, int h, bool full, int refreshRate) { SetResolution(w, h, full); }
		internal static void Reset() { width = 1024; height = 768; fullScreen = false; showCursor = true; lockCursor = false; }
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static Texture2D texture { get; private set; }
		public static void SetCursor(Texture2D tex, Vector2 hotspot, CursorMode mode) { texture = tex; }
	}

	/// <summary>Kept in the file PlayerPrefs.txt in the working directory; Save() writes it.</summary>
	public static class PlayerPrefs
	{
		public const string fileName = "PlayerPrefs.txt";
		static Dictionary<string, string> values;
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(fileName))
						foreach (string line in File.ReadAllLines(fileName, Encoding.UTF8))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else b.Append(s[i]);
			}
			return b.ToString();
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values) lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
			File.WriteAllLines(fileName, lines, Encoding.UTF8);
		}
		/// <summary>Forgets what is in memory; the next read loads the file again.</summary>
		public static void Reload() { values = null; }
	}

	public static class QualitySettings
	{
		static int level = 3;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
		public static bool fog;
		public static Color fogColor = Color.grey;
		public static float fogStartDistance, fogEndDistance = 300;
	}

	public struct LayerMask
	{
		/// <summary>The project's layer names (Unity's tag manager); the example names its own layers.</summary>
		public static string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		public static int NameToLayer(string name) { return Array.IndexOf(layerNames, name); }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}
}
