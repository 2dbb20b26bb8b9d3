// Stand-in for the Unity engine (UnityEngine): Input, fed by the host (keys, axes, joystick names; the mouse acts as touch 0).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_pendDown = new HashSet<KeyCode>(), s_pendUp = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static string[] s_joysticks = new string[0];
		static Vector3 s_mouse, s_lastMouse;
		static readonly List<Touch> s_touches = new List<Touch>();
		static string s_pendText = "";

		public static void HostSetKey(KeyCode key, bool down)
		{
			if (down && s_held.Add(key)) s_pendDown.Add(key);
			else if (!down && s_held.Remove(key)) s_pendUp.Add(key);
		}
		public static void HostSetAxis(string name, float value) => s_axes[name] = value;
		public static void HostSetMouse(Vector3 pos, bool down) { s_mouse = pos; HostSetKey(KeyCode.Mouse0, down); }
		public static void HostType(string text) => s_pendText += text;
		public static void HostSetJoystickNames(params string[] names) => s_joysticks = names ?? new string[0];

		// Key presses set between frames count as Down/Up for the whole next frame.
		internal static void NewFrame()
		{
			s_down = new HashSet<KeyCode>(s_pendDown); s_up = new HashSet<KeyCode>(s_pendUp);
			s_pendDown.Clear(); s_pendUp.Clear();
			inputString = s_pendText; s_pendText = "";
			s_touches.Clear();
			bool began = s_down.Contains(KeyCode.Mouse0), ended = s_up.Contains(KeyCode.Mouse0), held = s_held.Contains(KeyCode.Mouse0);
			if (began || ended || held)
			{
				var ph = began ? TouchPhase.Began : ended && !held ? TouchPhase.Ended : s_mouse != s_lastMouse ? TouchPhase.Moved : TouchPhase.Stationary;
				s_touches.Add(new Touch { fingerId = 0, position = new Vector2(s_mouse.x, s_mouse.y), phase = ph });
			}
			s_lastMouse = s_mouse;
		}
		internal static IEnumerable<KeyCode> KeysDownThisFrame() => s_down.Where(k => k < KeyCode.Mouse0).ToArray();
		internal static void Clear() { s_pendText = inputString = ""; s_held.Clear(); s_pendDown.Clear(); s_pendUp.Clear(); s_down.Clear(); s_up.Clear(); s_axes.Clear(); s_touches.Clear(); }

		public static bool GetKey(KeyCode key) => s_held.Contains(key) || s_down.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
		public static bool GetKey(string name) => GetKey(KeyOf(name));
		public static bool GetKeyDown(string name) => GetKeyDown(KeyOf(name));
		public static bool GetKeyUp(string name) => GetKeyUp(KeyOf(name));

		// Unity's key names as the game spells them: "joystick button 0", "joystick 1 button 0", "a", "space", "left shift" ...
		static KeyCode KeyOf(string name)
		{
			string compact = name.Replace(" ", "");
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) if (string.Equals(k.ToString(), compact, StringComparison.OrdinalIgnoreCase)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		// The characters typed this frame.
		public static string inputString { get; private set; } = "";
		/// <summary>
		/// An axis the host never set reads as 0 here, whereas Unity throws ArgumentException for
		/// an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out var v) ? v : 0f;
		public static string[] GetJoystickNames() => (string[])s_joysticks.Clone();
		public static int touchCount => s_touches.Count;
		public static Touch GetTouch(int index) => s_touches[index];
	}
}
