// Stand-in for UnityEngine.AssetBundleRequest (type only; no bundles exist).
namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
	}
}
