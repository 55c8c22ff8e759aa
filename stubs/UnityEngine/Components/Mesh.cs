// Stand-in for UnityEngine.Mesh (plain engine stand-in; no geometry, only a settable box).
namespace UnityEngine
{
	public class Mesh : Object
	{
		public Bounds bounds { get; set; }

		// Geometry is not kept, so combining leaves the mesh as it is.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
		}

		public void Optimize()
		{
		}
	}
}
