// Stand-in for UnityEngine.Texture (plain engine stand-in; no pixels).
namespace UnityEngine
{
	public class Texture : Object
	{
		public TextureWrapMode wrapMode { get; set; }
	}
}
