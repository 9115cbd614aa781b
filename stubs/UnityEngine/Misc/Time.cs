// Stand-in for Unity's Time: simulated time, each frame 1/30 s times timeScale, so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameSeconds = 1f / 30f;

		static float scale = 1f;

		public static float time { get; private set; }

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
			time += deltaTime;
			realtimeSinceStartup += FrameSeconds;
			frameCount++;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			scale = 1f;
		}
	}
}
