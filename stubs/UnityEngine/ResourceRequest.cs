// Stand-in for UnityEngine.ResourceRequest (Resources.LoadAsync; done after the next frame).
namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal ResourceRequest(Object asset)
		{
			this.asset = asset;
		}

		public Object asset { get; private set; }
	}
}
