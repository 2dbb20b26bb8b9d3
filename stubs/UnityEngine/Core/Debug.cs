// Stand-in for the Unity engine (UnityEngine): Debug, writing to the console (errors to stderr).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild => true;
		public static bool developerConsoleVisible { get; set; }
		static void Write(string kind, object message, Object context)
		{
			string s = (kind.Length > 0 ? "[" + kind + "] " : "") + (message ?? "Null");
			if (kind == "Error" || kind == "Exception") Console.Error.WriteLine(s); else Console.WriteLine(s);
		}
		public static void Log(object message) => Write("", message, null);
		public static void Log(object message, Object context) => Write("", message, context);
		public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args), null);
		public static void LogWarning(object message) => Write("Warning", message, null);
		public static void LogWarning(object message, Object context) => Write("Warning", message, context);
		public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args), null);
		public static void LogError(object message) => Write("Error", message, null);
		public static void LogError(object message, Object context) => Write("Error", message, context);
		public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args), null);
		public static void LogException(Exception exception) => Write("Exception", exception, null);
		public static void LogException(Exception exception, Object context) => Write("Exception", exception, context);
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}
}
