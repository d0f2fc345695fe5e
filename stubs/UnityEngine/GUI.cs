// Stand-in for the Unity 4 engine: immediate-mode GUI, screen and input. Every GUI call is recorded
// for the frame; buttons, toggles and text fields answer the host's click and typed text.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum KeyCode
	{
		None, Return, Escape, Delete, UpArrow, DownArrow, RightArrow, LeftArrow, Home, End, PageUp, PageDown,
		LeftBracket, RightBracket, B, F, M, N, V
	}

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	// One recorded GUI call: its kind, rect, and its text or the texture's size.
	public class GUICall
	{
		public string kind;
		public Rect rect;
		public string text;

		public override string ToString() { return kind + " " + rect + " " + text; }
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();

		static bool Clicked(Rect r) { return Host.click.HasValue && r.Contains(Host.click.Value); }

		static void Record(string kind, Rect r, string text) { Host.gui.Add(new GUICall { kind = kind, rect = r, text = text }); }

		public static void Label(Rect r, string text) { Record("Label", r, text); }
		public static void Box(Rect r, string text) { Record("Box", r, text); }

		public static bool Button(Rect r, string text)
		{
			Record("Button", r, text);
			return Clicked(r);
		}

		public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, text); }

		public static bool Toggle(Rect r, bool value, string text)
		{
			Record("Toggle", r, text + (value ? " [x]" : " [ ]"));
			return Clicked(r) ? !value : value;
		}

		public static string TextField(Rect r, string text)
		{
			string result = Clicked(r) && Host.typed != null ? Host.typed : text;
			Record("TextField", r, result);
			return result;
		}

		public static void DrawTexture(Rect r, Texture t) { Record("DrawTexture", r, t == null ? "null" : t.width + "x" + t.height); }
		public static void DrawTexture(Rect r, Texture t, ScaleMode mode) { DrawTexture(r, t); }
		public static void DrawTexture(Rect r, Texture t, ScaleMode mode, bool alphaBlend) { DrawTexture(r, t); }
	}

	public static class Screen
	{
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
		public static bool showCursor = true;
	}

	// A key named in the frame's input is pressed, held and released in that frame.
	public static class Input
	{
		public static bool GetKey(KeyCode key) { return Host.keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Host.keys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return Host.keys.Contains(key); }

		public static float GetAxis(string axisName)
		{
			float v;
			return Host.axes.TryGetValue(axisName, out v) ? v : 0;
		}
	}
}
