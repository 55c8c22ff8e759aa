// Stand-in for PureMVC.Patterns.Proxy.
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	/// <summary>
	/// Unlike PureMVC's Proxy, this one holds no Data and has no OnRemove.
	/// </summary>
	public class Proxy : Notifier, IProxy
	{
		public const string NAME = "Proxy";

		private string proxyName;

		public Proxy(string proxyName)
		{
			this.proxyName = proxyName != null ? proxyName : NAME;
		}

		public string ProxyName
		{
			get { return proxyName; }
		}

		public virtual void OnRegister()
		{
		}
	}
}
