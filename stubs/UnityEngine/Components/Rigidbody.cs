// Stand-in for UnityEngine.Rigidbody (plain engine stand-in; no physics).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
	}
}
