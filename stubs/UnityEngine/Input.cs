// Stand-in for the UnityEngine engine API: input state (keys, mouse, touches, named buttons) set by the host
// for the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, D = 100, J = 106, K, L, N = 110, S = 115, Y = 121, Z
	}

	/// <summary>
	/// Stationary (2) is missing here; the other values keep Unity's numbers.
	/// </summary>
	public enum TouchPhase { Began, Moved, Ended = 3, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		internal static bool[] s_mouse = new bool[3], s_mouseDown = new bool[3], s_mouseUp = new bool[3];
		internal static Dictionary<string, float> s_axes = new Dictionary<string, float>();
		internal static HashSet<string> s_buttons = new HashSet<string>(), s_buttonsDown = new HashSet<string>(), s_buttonsUp = new HashSet<string>();
		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return s_mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return s_mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return s_mouseUp[button]; }
		// "Fire1" is the left mouse button, as in the engine's default input settings
		public static bool GetButton(string name) { return name == "Fire1" ? s_mouse[0] : s_buttons.Contains(name); }
		public static bool GetButtonDown(string name) { return name == "Fire1" ? s_mouseDown[0] : s_buttonsDown.Contains(name); }
		public static bool GetButtonUp(string name) { return name == "Fire1" ? s_mouseUp[0] : s_buttonsUp.Contains(name); }
		/// <summary>
		/// An axis the host never set gives 0 here. Unity throws an ArgumentException for an axis
		/// that is not set up, and smooths the value, which this stub does not.
		/// </summary>
		public static float GetAxis(string name) { float v; return s_axes.TryGetValue(name, out v) ? v : 0f; }

		internal static void EndFrame()
		{
			s_keysDown.Clear();
			s_buttonsDown.Clear();
			s_buttonsUp.Clear();
			for (int i = 0; i < 3; i++) { s_mouseDown[i] = false; s_mouseUp[i] = false; }
		}
	}
}
