// Stand-in for the Unity engine: Time. Advanced only by EngineLoop.Step (never by the wall clock),
// so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		internal static double timeNow, fixedTimeNow, realTimeNow;
		internal static float frameDelta;
		internal static bool inFixedUpdate;
		static float scale = 1f, fixedDelta = 0.02f;

		// Scaled frame time (0 while paused); during FixedUpdate the fixed step, as in Unity.
		public static float deltaTime { get { return inFixedUpdate ? fixedDelta : frameDelta; } }
		public static float time { get { return (float)( inFixedUpdate ? fixedTimeNow : timeNow ); } }
		public static float fixedTime { get { return (float)fixedTimeNow; } }
		public static float realtimeSinceStartup { get { return (float)realTimeNow; } }

		public static float fixedDeltaTime
		{
			get { return fixedDelta; }
			set { fixedDelta = value; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			timeNow = fixedTimeNow = realTimeNow = 0;
			frameDelta = 0f;
			inFixedUpdate = false;
			scale = 1f;
			fixedDelta = 0.02f;
		}

		internal static void BeginFrame()
		{
			realTimeNow += EngineLoop.FrameTime;
			frameDelta = EngineLoop.FrameTime * scale;
			timeNow += frameDelta;
		}
	}
}
