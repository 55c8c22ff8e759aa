// Stand-in for UnityEngine.BoxCollider (plain engine stand-in; a box placed by the transform).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get { return WorldBounds(transform, center, size); }
		}
	}
}
