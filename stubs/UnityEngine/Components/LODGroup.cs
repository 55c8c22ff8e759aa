// Stand-in for UnityEngine.LODGroup (plain engine stand-in; no levels of detail).
namespace UnityEngine
{
	public class LODGroup : Component
	{
		public void RecalculateBounds()
		{
		}
	}
}
