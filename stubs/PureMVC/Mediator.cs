// Stand-in for PureMVC.Patterns.Mediator.
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	public class Mediator : Notifier, IMediator
	{
		public const string NAME = "Mediator";

		private string mediatorName;

		public Mediator(string mediatorName, object viewComponent)
		{
			this.mediatorName = mediatorName != null ? mediatorName : NAME;
			ViewComponent = viewComponent;
		}

		public string MediatorName
		{
			get { return mediatorName; }
		}

		public object ViewComponent { get; set; }

		public virtual IList<string> ListNotificationInterests()
		{
			return new List<string>();
		}

		public virtual void HandleNotification(INotification notification)
		{
		}

		public virtual void OnRegister()
		{
		}

		public virtual void OnRemove()
		{
		}
	}
}
