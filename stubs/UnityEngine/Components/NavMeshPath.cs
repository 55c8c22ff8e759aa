// Stand-in for UnityEngine.NavMeshPath (plain engine stand-in).
namespace UnityEngine
{
	public class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}
}
