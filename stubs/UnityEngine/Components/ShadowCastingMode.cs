// Stand-in for UnityEngine.Rendering.ShadowCastingMode (plain engine stand-in).
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1
	}
}
