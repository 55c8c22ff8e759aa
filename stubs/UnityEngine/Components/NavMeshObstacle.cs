// Stand-in for UnityEngine.NavMeshObstacle (plain engine stand-in; keeps its size, blocks nothing).
namespace UnityEngine
{
	public class NavMeshObstacle : Behaviour
	{
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
	}
}
