// Stand-in for UnityEngine.AssetBundle (type only; no bundles exist).
namespace UnityEngine
{
	public class AssetBundle : Object
	{
	}
}
