// Stand-in for UnityEngine.Physics (plain engine stand-in; no physics world, nothing is ever hit).
namespace UnityEngine
{
	/// <summary>
	/// Every cast reports no hit and OverlapBox finds nothing, unlike Unity, which tests colliders
	/// in the scene.
	/// </summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return new RaycastHit[0];
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius)
		{
			return new RaycastHit[0];
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance)
		{
			return new RaycastHit[0];
		}

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
		{
			return new Collider[0];
		}
	}
}
