// Stand-in for Unity's Time: simulated time, each frame 1/30 s times timeScale, so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameSeconds = 1f / 30f;

		static float scale = 1f;

		// the clock is kept in double so that 1/30 steps add up without drift
		internal static double clock;

		public static float time
		{
			get { return (float)clock; }
		}

		public static float deltaTime { get; private set; }

		public static float realtimeSinceStartup { get; private set; }

		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		internal static void Advance()
		{
			deltaTime = FrameSeconds * scale;
			clock += (double)FrameSeconds * scale;
			realtimeSinceStartup += FrameSeconds;
			frameCount++;
		}

		internal static void Reset()
		{
			clock = 0.0;
			deltaTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			scale = 1f;
		}
	}
}
