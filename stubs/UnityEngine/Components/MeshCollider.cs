// Stand-in for UnityEngine.MeshCollider (plain engine stand-in; its box is the mesh's box).
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null)
					return base.bounds;
				return WorldBounds(transform, sharedMesh.bounds.center, sharedMesh.bounds.size);
			}
		}
	}
}
