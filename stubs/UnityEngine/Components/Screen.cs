// Stand-in for UnityEngine.Screen (plain engine stand-in; a fixed screen the player or a test may resize).
namespace UnityEngine
{
	public static class Screen
	{
		// Settable here, unlike in the engine.
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static float dpi { get; set; } = 96f;
	}
}
