// Stand-in for the game engine's immediate-mode GUI (GUI, GUISkin, GUIStyle, GUIContent, Event): nothing is laid
// out or drawn; a button answers true once, in the OnGUI pass after the host clicked its text.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7 }
	public enum FocusType { Passive = 2 }

	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type { get; set; }
		public Vector2 mousePosition { get; set; }
		public int clickCount { get; set; }
		public EventType GetTypeForControl(int controlID) => type;
	}

	public static class GUIUtility
	{
		internal static int nextId;
		public static int hotControl { get; set; }
		/// <summary>
		/// Hint and focus are ignored: IDs count up from 1 in each behaviour's OnGUI because Pass
		/// resets nextId before it, whereas Unity takes the hint and focus type into account when
		/// it gives IDs.
		/// </summary>
		public static int GetControlID(int hint, FocusType focus) => ++nextId;
	}

	public class GUIContent
	{
		public string text { get; set; }
		public Texture image { get; set; }
		public GUIContent(string text) : this(text, null) { }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	public class RectOffset
	{
		public int left { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public string name { get; set; } = "";
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState onHover { get; set; } = new GUIStyleState();
		public RectOffset padding { get; set; } = new RectOffset();
		public float fixedWidth { get; set; }
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
			onHover = new GUIStyleState { background = other.onHover.background, textColor = other.onHover.textColor };
			padding = new RectOffset { left = other.padding.left, top = other.padding.top, bottom = other.padding.bottom };
			fixedWidth = other.fixedWidth;
		}
		// One line of text plus the padding.
		public float CalcHeight(GUIContent content, float width) => 16f + padding.top + padding.bottom;
	}

	public class GUISkin : Object
	{
		public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
		public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
		public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
		public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
		public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

		public GUIStyle GetStyle(string styleName)
		{
			var s = new[] { box, textField, window, verticalScrollbar }.Concat(customStyles)
				.FirstOrDefault(x => x != null && string.Equals(x.name, styleName, StringComparison.OrdinalIgnoreCase));
			if (s == null) throw new ArgumentException($"Unable to find style '{styleName}' in skin '{name}'");
			return s;
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);
		static GUISkin current;
		static string pendingClick;

		public static GUISkin skin { get => current ??= new GUISkin { name = "Default" }; set => current = value; }
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }

		// One OnGUI pass a frame: a MouseUp event when the host clicked, else Repaint.
		internal static void Pass()
		{
			pendingClick = Player.clickText;
			Player.clickText = null;
			Event.current = new Event
			{
				type = pendingClick != null ? EventType.MouseUp : EventType.Repaint,
				mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y),
				clickCount = pendingClick != null ? 1 : 0
			};
			foreach (var b in Player.Live())
			{
				if (!b.started) continue;
				enabled = true;
				GUIUtility.nextId = 0;
				Player.Call(b, "OnGUI");
			}
			pendingClick = null;
		}

		static bool Clicked(string text)
		{
			if (!enabled || pendingClick == null || text != pendingClick) return false;
			pendingClick = null;
			return true;
		}

		public static bool Button(Rect position, string text) => Clicked(text);
		public static bool Button(Rect position, GUIContent content, GUIStyle style) => Clicked(content?.text);
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		/// <summary>
		/// Both overloads call func at once, inside the Window call, and return clientRect
		/// unchanged; Unity calls window functions later and returns a rect that dragging may have
		/// moved.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return Window(id, clientRect, func, text, null); }
		// A window draws with the GUI state it was opened with; what its function changes stays inside it.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { bool e = enabled; func(id); enabled = e; return clientRect; }
		public static void DragWindow() { }
		public static void BringWindowToFront(int windowID) { }
		public static void FocusWindow(int windowID) { }
		public static void SetNextControlName(string name) { }
		public static void FocusControl(string name) { }
		/// <summary>
		/// Gives scrollPosition back unchanged, so the view never scrolls, unlike Unity, which
		/// returns the position after the user's scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
		public static void EndScrollView() { }
		public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
		{
			for (int i = 0; i < contents.Length; i++)
				if (Clicked(contents[i]?.text)) return i;
			return selected;
		}
	}
}
