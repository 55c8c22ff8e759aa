// Stand-in for UnityEngine.MeshFilter (plain engine stand-in).
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// One mesh serves both; a filter without one gets a blank mesh.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null)
					sharedMesh = new Mesh();
				return sharedMesh;
			}
		}
	}
}
