// Stand-in for UnityEngine.Texture2D (plain engine stand-in; no pixels).
namespace UnityEngine
{
	public class Texture2D : Texture
	{
	}
}
