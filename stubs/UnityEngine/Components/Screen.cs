// Stand-in for UnityEngine.Screen (plain engine stand-in; a fixed screen).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; } = 1024;
		public static int height { get; } = 768;
		public static float dpi { get; } = 96f;
	}
}
