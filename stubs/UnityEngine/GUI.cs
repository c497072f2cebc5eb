// Stand-in for Unity: immediate-mode GUI (IMGUI). Nothing is drawn: every control of a frame is recorded
// (kind, text or image name, rect, control name, enabled, depth), and the example's clicks and typed text reach
// the controls by their text, control name or a screen point.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12 }

	public class Event
	{
		public EventType type;
		public Vector2 mousePosition;
		public KeyCode keyCode;
		public int button;
		public char character;
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag; } }
		public void Use() { type = EventType.Used; }
		public static Event current { get; internal set; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText;
		public float fixedWidth, fixedHeight;
		public Vector2 contentOffset;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			wordWrap = other.wordWrap; richText = other.richText; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; contentOffset = other.contentOffset;
			normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
			onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
		}
		static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { background = s.background, textColor = s.textColor }; }
		public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }

		float Size { get { return fontSize > 0 ? fontSize : 13; } }
		/// <summary>An estimate from the text's length and the font size.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			if (content.image != null && string.IsNullOrEmpty(content.text)) return new Vector2(content.image.width + padding.horizontal, content.image.height + padding.vertical);
			string[] lines = (content.text ?? string.Empty).Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			return new Vector2(longest * Size * 0.55f + padding.horizontal, lines.Length * Size * 1.3f + padding.vertical);
		}
		public float CalcHeight(GUIContent content, float width)
		{
			float inner = Mathf.Max(width - padding.horizontal, Size);
			int lines = 0;
			foreach (string l in (content.text ?? string.Empty).Split('\n'))
				lines += wordWrap ? Math.Max(1, Mathf.CeilToInt(l.Length * Size * 0.55f / inner)) : 1;
			return lines * Size * 1.3f + padding.vertical;
		}
		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
		{
			maxWidth = CalcSize(content).x;
			int word = 0;
			foreach (string w in (content.text ?? string.Empty).Split(' ', '\n')) word = Math.Max(word, w.Length);
			minWidth = wordWrap ? word * Size * 0.55f + padding.horizontal : maxWidth;
		}
	}

	[Serializable]
	public class GUIContent
	{
		public string text = string.Empty, tooltip = string.Empty;
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public static GUIContent none { get { return new GUIContent(); } }
		internal string Shown { get { return !string.IsNullOrEmpty(text) ? text : image != null ? image.name : string.Empty; } }
	}

	/// <summary>Styles are made on demand by name: GetStyle never fails.</summary>
	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = new GUIStyle { name = "box" }, button = new GUIStyle { name = "button" }, label = new GUIStyle { name = "label" };
		public GUIStyle textField = new GUIStyle { name = "textfield" }, textArea = new GUIStyle { name = "textarea" }, toggle = new GUIStyle { name = "toggle" };
		public GUIStyle window = new GUIStyle { name = "window" }, scrollView = new GUIStyle { name = "scrollview" };
		public GUIStyle horizontalSlider = new GUIStyle { name = "horizontalslider" }, horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in customStyles) if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			foreach (GUIStyle s in new[] { box, button, label, textField, textArea, toggle, window, scrollView, horizontalSlider, horizontalSliderThumb })
				if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s == null)
			{
				s = new GUIStyle { name = styleName };
				Array.Resize(ref customStyles, customStyles.Length + 1);
				customStyles[customStyles.Length - 1] = s;
			}
			return s;
		}
	}

	/// <summary>One control drawn in a frame, as the example's "show" prints it.</summary>
	public class GUIControl
	{
		public string kind, text, controlName;
		public Rect rect;
		public bool enabled, on;
		public int depth;
		public override string ToString()
		{
			StringBuilder b = new StringBuilder(kind);
			if (kind == "Toggle") b.Append(on ? " [x]" : " [ ]");
			b.Append(" \"").Append((text ?? string.Empty).Replace("\n", "\\n")).Append('"');
			if (!string.IsNullOrEmpty(controlName)) b.Append(" name=").Append(controlName);
			b.AppendFormat(" rect=({0:0},{1:0},{2:0},{3:0})", rect.x, rect.y, rect.width, rect.height);
			if (depth != 0) b.Append(" depth=").Append(depth);
			if (!enabled) b.Append(" disabled");
			return b.ToString();
		}
	}

	public static class GUIUtility
	{
		internal static Vector2 scale = Vector2.one, offset = Vector2.zero;
		/// <summary>Cumulative within one OnGUI call, as GUI.matrix is.</summary>
		public static void ScaleAroundPivot(Vector2 s, Vector2 pivot)
		{
			offset = new Vector2(scale.x * pivot.x * (1 - s.x) + offset.x, scale.y * pivot.y * (1 - s.y) + offset.y);
			scale = new Vector2(scale.x * s.x, scale.y * s.y);
		}
		internal static Rect ToScreen(Rect r) { return new Rect(r.x * scale.x + offset.x, r.y * scale.y + offset.y, r.width * scale.x, r.height * scale.y); }
	}

	public static class GUI
	{
		static GUISkin defaultSkin = new GUISkin { name = "default" };
		static GUISkin skinField;
		public static GUISkin skin { get { return skinField ?? defaultSkin; } set { skinField = value; } }
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;

		/// <summary>The controls of the last frame's repaint.</summary>
		public static List<GUIControl> controls = new List<GUIControl>();
		static List<GUIControl> recording = new List<GUIControl>();
		static List<Event> events = new List<Event>();
		static string pendingClick, pendingType, focused = string.Empty, nextName;
		static Vector2 scrollOffset;
		static Stack<Vector2> scrolls = new Stack<Vector2>();
		static Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
		/// <summary>True when the last click found its control.</summary>
		public static bool clickMatched { get; private set; }

		internal static void QueueEvent(Event e) { events.Add(e); }

		/// <summary>The next frame's input event clicks the control with that text or control name, or at the point "x,y" (GUI coordinates).</summary>
		public static void Click(string target)
		{
			pendingClick = target;
			clickMatched = false;
			Vector2 point = Vector2.zero;
			GUIControl known = controls.Find(c => Matches(c, target, c.rect));
			if (!TryPoint(target, out point) && known != null) point = known.rect.center;
			Input.mousePosition = new Vector3(point.x, Screen.height - point.y, 0);
			events.Add(new Event { type = EventType.MouseDown, mousePosition = point });
		}
		/// <summary>The next frame's focused control (or the first text field drawn) takes the text.</summary>
		public static void Type(string text) { pendingType = text; }

		static bool TryPoint(string target, out Vector2 p)
		{
			p = Vector2.zero;
			string[] xy = target.Split(',');
			float x, y;
			if (xy.Length != 2 || !float.TryParse(xy[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
				|| !float.TryParse(xy[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y)) return false;
			p = new Vector2(x, y);
			return true;
		}
		static bool Matches(GUIControl c, string target, Rect screenRect)
		{
			Vector2 p;
			return c.text == target || c.controlName == target || TryPoint(target, out p) && screenRect.Contains(p);
		}

		internal static void Reset()
		{
			controls.Clear(); recording.Clear(); events.Clear(); depths.Clear();
			pendingClick = pendingType = nextName = null; focused = string.Empty;
			skinField = null;
		}

		/// <summary>OnGUI of every behaviour: one pass for each input event (a Layout pass without one), then a repaint.</summary>
		internal static void RunFrame(List<MonoBehaviour> behaviours)
		{
			List<Event> frameEvents = new List<Event>(events);
			events.Clear();
			if (frameEvents.Count == 0) frameEvents.Add(new Event { type = EventType.Layout });
			List<MonoBehaviour> front = new List<MonoBehaviour>(behaviours);
			front.Sort((a, b) => Depth(a).CompareTo(Depth(b)));
			foreach (Event e in frameEvents)
			{
				if (e.type != EventType.Layout && e.mousePosition == Vector2.zero)
					e.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
				Pass(front, e);
			}
			pendingClick = null;
			pendingType = null;
			recording.Clear();
			List<MonoBehaviour> back = new List<MonoBehaviour>(front);
			back.Reverse();
			Pass(back, new Event { type = EventType.Repaint, mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) });
			controls = new List<GUIControl>(recording);
			Event.current = null;
		}
		static int Depth(MonoBehaviour b) { int d; depths.TryGetValue(b, out d); return d; }

		static void Pass(List<MonoBehaviour> order, Event e)
		{
			foreach (MonoBehaviour b in order)
			{
				if (b.destroyed || !b.enabledField || !b.go.activeInHierarchy) continue;
				Event.current = e;
				skinField = null; enabled = true; depth = 0; nextName = null;
				color = backgroundColor = contentColor = Color.white;
				GUIUtility.scale = Vector2.one; GUIUtility.offset = Vector2.zero;
				scrolls.Clear(); scrollOffset = Vector2.zero;
				Messages.Send(b, "OnGUI", null, false);
				depths[b] = depth;
			}
		}

		/// <summary>Records the control; true when the pending click is for it.</summary>
		static bool Record(string kind, Rect position, string text, bool clickable)
		{
			Rect r = GUIUtility.ToScreen(new Rect(position.x + scrollOffset.x, position.y + scrollOffset.y, position.width, position.height));
			GUIControl c = new GUIControl { kind = kind, text = text, rect = r, controlName = nextName, enabled = enabled, depth = depth };
			nextName = null;
			if (Event.current != null && Event.current.type == EventType.Repaint) recording.Add(c);
			if (!clickable || pendingClick == null || !enabled || !Matches(c, pendingClick, r)) return false;
			pendingClick = null;
			clickMatched = true;
			focused = c.controlName ?? string.Empty;
			return true;
		}
		static bool Typed(string name, bool textField, out string text)
		{
			text = pendingType;
			if (pendingType == null || Event.current == null || Event.current.type == EventType.Repaint) return false;
			if (focused != string.Empty ? focused == name : textField) { pendingType = null; return true; }
			return false;
		}

		public static void SetNextControlName(string name) { nextName = name; }
		public static string GetNameOfFocusedControl() { return focused; }
		public static void FocusControl(string name) { focused = name ?? string.Empty; }

		public static void Label(Rect position, string text) { Record("Label", position, text, false); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, false); }
		public static void Label(Rect position, GUIContent content) { Record("Label", position, content.Shown, false); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", position, content.Shown, false); }
		public static void Label(Rect position, Texture image) { Record("Label", position, image == null ? string.Empty : image.name, false); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Record("Label", position, image == null ? string.Empty : image.name, false); }

		public static void Box(Rect position, string text) { Record("Box", position, text, false); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text, false); }
		public static void Box(Rect position, GUIContent content) { Record("Box", position, content.Shown, false); }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box", position, content.Shown, false); }
		public static void Box(Rect position, Texture image) { Record("Box", position, image == null ? string.Empty : image.name, false); }
		public static void Box(Rect position, Texture image, GUIStyle style) { Record("Box", position, image == null ? string.Empty : image.name, false); }

		public static bool Button(Rect position, string text) { return Record("Button", position, text, true); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Record("Button", position, text, true); }
		public static bool Button(Rect position, GUIContent content) { return Record("Button", position, content.Shown, true); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Record("Button", position, content.Shown, true); }
		public static bool Button(Rect position, Texture image) { return Record("Button", position, image == null ? string.Empty : image.name, true); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Record("Button", position, image == null ? string.Empty : image.name, true); }

		public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, new GUIContent(text), skin.toggle); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, new GUIContent(text), style); }
		public static bool Toggle(Rect position, bool value, GUIContent content) { return Toggle(position, value, content, skin.toggle); }
		public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style) { return Toggle(position, value, new GUIContent(image), style); }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			bool clicked = Record("Toggle", position, content.Shown, true);
			if (Event.current != null && Event.current.type == EventType.Repaint) recording[recording.Count - 1].on = value;
			return clicked ? !value : value;
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return SelectionGrid(position, selected, Array.ConvertAll(texts, t => new GUIContent(t)), xCount, skin.button); }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) { return SelectionGrid(position, selected, Array.ConvertAll(texts, t => new GUIContent(t)), xCount, style); }
		public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
		{
			int rows = Math.Max(1, (contents.Length + xCount - 1) / xCount);
			float w = position.width / xCount, h = position.height / rows;
			string name = nextName;
			for (int i = 0; i < contents.Length; i++)
			{
				nextName = name == null ? null : name + i;
				if (Record("SelectionGrid", new Rect(position.x + (i % xCount) * w, position.y + (i / xCount) * h, w, h), contents[i].Shown, true)) selected = i;
				if (Event.current != null && Event.current.type == EventType.Repaint) recording[recording.Count - 1].on = i == selected;
			}
			return selected;
		}

		public static string TextField(Rect position, string text) { return TextInput("TextField", position, text, true); }
		public static string TextField(Rect position, string text, int maxLength) { string t = TextInput("TextField", position, text, true); return t.Length > maxLength ? t.Substring(0, maxLength) : t; }
		public static string TextField(Rect position, string text, GUIStyle style) { return TextInput("TextField", position, text, true); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return TextField(position, text, maxLength); }
		public static string TextArea(Rect position, string text) { return TextInput("TextArea", position, text, true); }
		public static string TextArea(Rect position, string text, GUIStyle style) { return TextInput("TextArea", position, text, true); }
		public static string TextArea(Rect position, string text, int maxLength, GUIStyle style) { string t = TextInput("TextArea", position, text, true); return t.Length > maxLength ? t.Substring(0, maxLength) : t; }
		static string TextInput(string kind, Rect position, string text, bool textField)
		{
			string name = nextName;
			Record(kind, position, text, true);
			string typed;
			return Typed(name, textField, out typed) ? typed : text ?? string.Empty;
		}

		public static float Slider(Rect position, float value, float size, float start, float end, GUIStyle slider, GUIStyle thumb, bool horiz, int id)
		{
			string name = nextName;
			Rect r = GUIUtility.ToScreen(new Rect(position.x + scrollOffset.x, position.y + scrollOffset.y, position.width, position.height));
			// a click on the track takes the value under the mouse, as dragging the thumb there does
			if (Record("Slider", position, value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture), true))
				value = Mathf.Lerp(start, end, ((horiz ? Event.current.mousePosition.x - r.x : Event.current.mousePosition.y - r.y) / (horiz ? r.width : r.height)));
			string typed;
			float v;
			if (Typed(name, false, out typed) && float.TryParse(typed, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v)) value = v;
			return Mathf.Clamp(value, Mathf.Min(start, end), Mathf.Max(start, end));
		}
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return Slider(position, value, 0, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb, true, 0); }

		public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, image == null ? string.Empty : image.name, false); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image); }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { DrawTexture(position, image); }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			scrolls.Push(scrollOffset);
			scrollOffset = new Vector2(scrollOffset.x + position.x - scrollPosition.x, scrollOffset.y + position.y - scrollPosition.y);
			return scrollPosition;
		}
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return BeginScrollView(position, scrollPosition, viewRect); }
		public static void EndScrollView() { scrollOffset = scrolls.Count > 0 ? scrolls.Pop() : Vector2.zero; }
	}

	public class GUILayoutOption { }
	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(new Rect(0, 0, 0, 0), text); }
	}
}
