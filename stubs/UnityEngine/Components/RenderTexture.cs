// Stand-in for UnityEngine.RenderTexture (plain engine stand-in; nothing is rendered into it).
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
	}
}
