// Stand-in for PureMVC.Patterns.Notifier (base of proxies, mediators and commands).
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	public class Notifier
	{
		// The shared facade: whatever subclass Instance created it (ApplicationFacade) is what this returns.
		protected IFacade Facade
		{
			get { return PureMVC.Patterns.Facade.Instance; }
		}

		public virtual void SendNotification(string notificationName)
		{
			Facade.SendNotification(notificationName);
		}

		public virtual void SendNotification(string notificationName, object body)
		{
			Facade.SendNotification(notificationName, body);
		}
	}
}
