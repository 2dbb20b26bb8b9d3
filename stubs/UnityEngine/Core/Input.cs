// Stand-in for the Unity engine (UnityEngine): Input, fed by the host (keys, axes, mouse; the mouse also acts as touch 0).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_pendDown = new HashSet<KeyCode>(), s_pendUp = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static string[] s_joysticks = new string[0];
		static Vector3 s_mouse, s_lastMouse;
		static readonly List<Touch> s_touches = new List<Touch>();

		public static void HostSetKey(KeyCode key, bool down)
		{
			if (down && s_held.Add(key)) s_pendDown.Add(key);
			else if (!down && s_held.Remove(key)) s_pendUp.Add(key);
		}
		public static void HostSetAxis(string name, float value) => s_axes[name] = value;
		public static void HostSetMouse(Vector3 pos, bool down) { s_mouse = pos; HostSetKey(KeyCode.Mouse0, down); }
		public static void HostSetJoystickNames(params string[] names) => s_joysticks = names ?? new string[0];

		internal static void NewFrame()
		{
			s_down = new HashSet<KeyCode>(s_pendDown); s_up = new HashSet<KeyCode>(s_pendUp);
			s_pendDown.Clear(); s_pendUp.Clear();
			s_touches.Clear();
			bool began = s_down.Contains(KeyCode.Mouse0), ended = s_up.Contains(KeyCode.Mouse0), held = s_held.Contains(KeyCode.Mouse0);
			if (began || ended || held)
			{
				Vector2 p = new Vector2(s_mouse.x, s_mouse.y), d = began ? Vector2.zero : new Vector2(s_mouse.x - s_lastMouse.x, s_mouse.y - s_lastMouse.y);
				var ph = began ? TouchPhase.Began : ended && !held ? TouchPhase.Ended : d != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
				s_touches.Add(new Touch { fingerId = 0, position = p, rawPosition = p, deltaPosition = d, deltaTime = Time.deltaTime, tapCount = 1, phase = ph });
			}
			s_lastMouse = s_mouse;
		}
		internal static IEnumerable<KeyCode> KeysDownThisFrame() => s_down.Where(k => k < KeyCode.Mouse0).ToArray();
		internal static void Clear() { s_held.Clear(); s_pendDown.Clear(); s_pendUp.Clear(); s_down.Clear(); s_up.Clear(); s_axes.Clear(); s_touches.Clear(); }

		public static bool GetKey(KeyCode key) => s_held.Contains(key) || s_down.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
		public static bool GetKey(string name) => GetKey(KeyOf(name));
		public static bool GetKeyDown(string name) => GetKeyDown(KeyOf(name));
		public static bool GetKeyUp(string name) => GetKeyUp(KeyOf(name));
		public static bool anyKey => s_held.Count > 0;
		public static bool anyKeyDown => s_down.Count > 0;

		// Unity's key names: "a", "1", "[1]", "space", "left shift", "up", "joystick button 0", "joystick 1 button 0" ...
		static KeyCode KeyOf(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			switch (n) { case "up": return KeyCode.UpArrow; case "down": return KeyCode.DownArrow; case "left": return KeyCode.LeftArrow; case "right": return KeyCode.RightArrow; case "enter": return KeyCode.KeypadEnter; case "left ctrl": return KeyCode.LeftControl; case "right ctrl": return KeyCode.RightControl; case "left cmd": return KeyCode.LeftCommand; case "right cmd": return KeyCode.RightCommand; }
			if (n.StartsWith("mouse ")) n = "mouse" + n.Substring(6);
			string compact = n.Replace(" ", "");
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) if (k.ToString().ToLowerInvariant() == compact) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out var v) ? v : 0f;
		public static float GetAxisRaw(string axisName) { float v = GetAxis(axisName); return v > 0f ? 1f : v < 0f ? -1f : 0f; }
		public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0f;
		public static string[] GetJoystickNames() => (string[])s_joysticks.Clone();

		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static Vector3 mousePosition => s_mouse;
		public static bool mousePresent => true;

		public static int touchCount => s_touches.Count;
		public static Touch GetTouch(int index) => s_touches[index];
		public static Touch[] touches => s_touches.ToArray();
		public static bool touchSupported => false;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static Vector3 acceleration => Vector3.zero;
		public static bool backButtonLeavesApp { get; set; }
		public static void ResetInputAxes() { s_axes.Clear(); s_held.Clear(); }
	}
}
