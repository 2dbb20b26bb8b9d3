// Stand-in for the Unity engine (UnityEngine): Event, EventType, GUI and GUIUtility for the OnGUI passes (drawing is a no-op).
namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type { get; internal set; }
		public KeyCode keyCode { get; internal set; }
		public bool shift { get; internal set; }
		public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
		public void Use() => type = EventType.Used;
	}

	public static class GUIUtility
	{
		public static int keyboardControl { get; set; }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
