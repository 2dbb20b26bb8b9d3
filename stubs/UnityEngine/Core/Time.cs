// Stand-in for the Unity engine (UnityEngine): Time, advanced by EngineHost.Frame.
namespace UnityEngine
{
	public static class Time
	{
		static double s_time, s_unscaled, s_fixed;
		static float s_scale = 1f;

		public static float time => (float)s_time;
		internal static double timeAsDouble => s_time;
		public static float deltaTime { get; private set; }
		public static float unscaledTime => (float)s_unscaled;
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedTime => (float)s_fixed;
		public static float realtimeSinceStartup => (float)s_unscaled;
		internal const float fixedDeltaTime = 0.02f;
		public static float timeScale { get => s_scale; set => s_scale = value < 0f ? 0f : value; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * s_scale;
			s_unscaled += dt;
			s_time += deltaTime;
			frameCount++;
		}
		// One fixed step due before this frame's time: Time.deltaTime reads the fixed step while FixedUpdate runs.
		internal static bool NextFixedStep()
		{
			if (s_fixed + fixedDeltaTime > s_time + 1e-6) return false;
			s_fixed += fixedDeltaTime;
			return true;
		}
		internal static void SetDelta(float d) => deltaTime = d;
		internal static void ResetTime() { s_time = s_unscaled = s_fixed = 0; deltaTime = unscaledDeltaTime = 0f; s_scale = 1f; frameCount = 0; }
	}
}
