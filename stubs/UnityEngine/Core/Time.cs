// Stand-in for the Unity engine (UnityEngine): Time, advanced by EngineHost.Frame.
namespace UnityEngine
{
	public static class Time
	{
		static double s_time, s_unscaled, s_levelLoad;
		static float s_scale = 1f;

		public static float time => (float)s_time;
		public static double timeAsDouble => s_time;
		public static float deltaTime { get; private set; }
		public static float unscaledTime => (float)s_unscaled;
		public static double unscaledTimeAsDouble => s_unscaled;
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime => deltaTime;
		public static float timeScale { get => s_scale; set => s_scale = value < 0f ? 0f : value; }
		public static float realtimeSinceStartup => (float)s_unscaled;
		public static double realtimeSinceStartupAsDouble => s_unscaled;
		public static float timeSinceLevelLoad => (float)(s_time - s_levelLoad);
		public static float fixedTime => (float)s_time;
		public static float fixedUnscaledTime => (float)s_unscaled;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; private set; }
		public static int captureFramerate { get; set; }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * s_scale;
			s_unscaled += dt;
			s_time += deltaTime;
			frameCount++;
		}
		internal static void LevelLoaded() => s_levelLoad = s_time;
		internal static void ResetTime() { s_time = s_unscaled = s_levelLoad = 0; deltaTime = unscaledDeltaTime = 0f; s_scale = 1f; frameCount = 0; }
	}
}
