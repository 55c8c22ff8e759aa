// Stand-in for UnityEngine.TextureWrapMode (plain engine stand-in).
namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat = 0
	}
}
