// Stand-in for UnityEngine.OffMeshLinkData (plain engine stand-in).
namespace UnityEngine
{
	public struct OffMeshLinkData
	{
		public Vector3 startPos { get; internal set; }
	}
}
