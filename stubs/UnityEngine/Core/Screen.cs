// Stand-in for the Unity engine (UnityEngine): Screen (a 1280x720 window) and SleepTimeout.
namespace UnityEngine
{
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
}
