// Stand-in for UnityEngine.MeshRenderer (plain engine stand-in; no rendering).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
