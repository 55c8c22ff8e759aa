// Stand-in for UnityEngine.RaycastHit (plain engine stand-in).
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }

		/// <summary>
		/// Always the collider's transform; Unity gives the hit Rigidbody's transform when the
		/// collider has one.
		/// </summary>
		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}
}
