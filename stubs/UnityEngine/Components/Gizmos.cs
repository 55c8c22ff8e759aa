// Stand-in for UnityEngine.Gizmos (plain engine stand-in; draws nothing).
namespace UnityEngine
{
	public static class Gizmos
	{
		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}
	}
}
