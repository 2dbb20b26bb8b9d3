// Stand-in for the Unity engine (UnityEngine): Debug, writing to the console (errors to stderr).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message ?? "Null");
		public static void LogWarning(object message) => Console.WriteLine("[Warning] " + (message ?? "Null"));
		public static void LogError(object message) => Console.Error.WriteLine("[Error] " + (message ?? "Null"));
		public static void LogException(Exception exception) => Console.Error.WriteLine("[Exception] " + exception);
	}
}
