// Stand-in for Unity's engine: application, time, input, screen, immediate GUI and attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, LinuxPlayer }

	public static class Application {
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		// The folder the game was built into.
		public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static int targetFrameRate = -1;
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Held in memory for the process only, whereas Unity saves player prefs between runs.
		/// </summary>
		private static Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key) {
			int value;
			ints.TryGetValue(key, out value);
			return value;
		}

		public static void SetInt(string key, int value) { ints[key] = value; }
		public static void DeleteAll() { ints.Clear(); }
	}

	public static class Time {
		internal static float frameTime;
		internal static float time;
		public static float timeScale = 1f;

		public static float deltaTime { get { return frameTime * timeScale; } }
	}

	public static class Debug {
		public static void Log(object message) { Host.Write(message == null ? "Null" : message.ToString()); }
	}

	public static class Screen {
		public static int width = 1024;
		public static int height = 768;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	// The host hands the pointer in for the next frame.
	public static class Input {
		internal static bool held;
		internal static bool wasHeld;
		internal static bool nextHeld;
		internal static Vector3 mouse;
		internal static Vector3 nextMouse;
		internal static Touch[] touches = new Touch[0];
		internal static Touch[] nextTouches = new Touch[0];

		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// The button argument is ignored, so every button reports the one held state, whereas
		/// Unity tracks the left, right and middle buttons apart.
		/// </summary>
		public static bool GetMouseButton(int button) { return held; }
		public static bool GetMouseButtonDown(int button) { return held && !wasHeld; }
		public static bool GetMouseButtonUp(int button) { return !held && wasHeld; }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		internal static void Advance() {
			wasHeld = held;
			held = nextHeld;
			mouse = nextMouse;
			touches = nextTouches;
			nextTouches = new Touch[0];
		}
	}

	// One texture drawn through GUI: the part of the screen it covers, in GUI pixels from the top
	// left, and where that part starts within the texture.
	public struct GUIDraw {
		public Texture texture;
		public Rect screen;
		public float sourceX;
		public float sourceY;
	}

	public static class GUI {
		internal static List<GUIDraw> draws = new List<GUIDraw>();
		private static List<Rect> groups = new List<Rect>();

		public static void BeginGroup(Rect position) {
			if (groups.Count > 0) {
				position.x += groups[groups.Count - 1].x;
				position.y += groups[groups.Count - 1].y;
			}
			groups.Add(position);
		}

		public static void EndGroup() { groups.RemoveAt(groups.Count - 1); }

		// Drawing is clipped to the innermost group.
		public static void DrawTexture(Rect position, Texture image) {
			Rect shown = position;
			if (groups.Count > 0) {
				Rect group = groups[groups.Count - 1];
				position.x += group.x;
				position.y += group.y;
				float left = Math.Max(position.x, group.x);
				float top = Math.Max(position.y, group.y);
				float right = Math.Min(position.x + position.width, group.x + group.width);
				float bottom = Math.Min(position.y + position.height, group.y + group.height);
				if (right <= left || bottom <= top) return;
				shown = new Rect(left, top, right - left, bottom - top);
			}
			GUIDraw draw = new GUIDraw();
			draw.texture = image;
			draw.screen = shown;
			draw.sourceX = shown.x - position.x;
			draw.sourceY = shown.y - position.y;
			draws.Add(draw);
		}
	}

	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) {}
	}

	public sealed class RequireComponent : Attribute {
		public Type type;

		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	public sealed class HideInInspector : Attribute {}

	public sealed class SerializeField : Attribute {}
}
