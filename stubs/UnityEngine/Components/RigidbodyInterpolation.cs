// Stand-in for UnityEngine.RigidbodyInterpolation (plain engine stand-in).
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		None = 0,
		Extrapolate = 2
	}
}
