// Stand-in for PureMVC.Patterns.Notification.
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
	public class Notification : INotification
	{
		private string name;
		private object body;

		public Notification(string name, object body)
		{
			this.name = name;
			this.body = body;
		}

		public string Name
		{
			get { return name; }
		}

		public object Body
		{
			get { return body; }
		}

		public override string ToString()
		{
			// PureMVC's ToString also lists the body and the type; this one gives only the name.
			return "Notification " + name;
		}
	}
}
