// Stand-in for UnityEngine.Time: frame time advanced by Engine.Frame (scaled and unscaled).
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time;
		internal static double s_Unscaled;
		internal static double s_Realtime;
		private static float s_DeltaTime;
		private static float s_UnscaledDeltaTime;
		private static float s_TimeScale = 1f;
		private static int s_FrameCount;

		public static float deltaTime => s_DeltaTime;
		public static float unscaledDeltaTime => s_UnscaledDeltaTime;
		public static float time => (float)s_Time;
		public static float unscaledTime => (float)s_Unscaled;
		public static float realtimeSinceStartup => (float)s_Realtime;
		public static int frameCount => s_FrameCount;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f) { Debug.LogError("Time.timeScale is out of range. The value cannot be negative."); return; }
				s_TimeScale = value;
			}
		}

		internal static void Advance(float frameTime)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = frameTime;
			s_DeltaTime = frameTime * s_TimeScale;
			s_Unscaled += frameTime;
			s_Realtime += frameTime;
			s_Time += (double)frameTime * s_TimeScale;
		}

		internal static void ResetTime()
		{
			s_Time = 0;
			s_Unscaled = 0;
			s_Realtime = 0;
			s_DeltaTime = 0;
			s_UnscaledDeltaTime = 0;
			s_TimeScale = 1f;
			s_FrameCount = 0;
		}
	}
}
