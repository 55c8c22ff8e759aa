using System.Linq;

namespace Scripts.Core
{
	/// <summary>
	/// The sitemap scene ids the code names. An island's scene id is its island id.
	/// </summary>
	public static class SceneNames
	{
		public const string Frontpage = "Frontpage";
		public const string ModelBuilder = "ModelBuilder";
		public const string HomeIsland = "HomeIsland";
		public const string DesertIsland = "DesertIsland";
		public const string EagleIsland = "EagleIsland";
		public const string ReefIsland = "ReefIsland";
		public const string TrainIsland = "TrainIsland";

		public static readonly string[] ALL_ISLANDS = { HomeIsland, DesertIsland, EagleIsland, ReefIsland, TrainIsland };

		public static bool IsIsland(string sceneId)
		{
			return ALL_ISLANDS.Contains(sceneId);
		}
	}
}
