// Stand-in for UnityEngine.Time (game time, advanced by Engine.Frame in fixed steps).
namespace UnityEngine
{
	public static class Time
	{
		internal static float levelLoadTime;

		public static float time { get; private set; }

		/// <summary>
		/// Fixed per frame in this stub, whereas Unity's deltaTime follows each frame's real length
		/// and Time.timeScale.
		/// </summary>
		public static float deltaTime
		{
			get { return Engine.FrameTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return time - levelLoadTime; }
		}

		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			time += deltaTime;
		}

		internal static void Reset()
		{
			frameCount = 0;
			time = 0f;
			levelLoadTime = 0f;
		}
	}
}
