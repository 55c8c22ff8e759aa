using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using model.vo;
using view;
using view.components;

namespace controller
{
	/// <summary>
	/// Shows the AlertVO's message in an alert box with its own AlertMediator, which goes when
	/// the box is closed. While a box is open, a new message replaces its text.
	/// </summary>
	public class AlertCommand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			string message = (note.Body as AlertVO).message;
			Debug.LogWarning("[AlertCommand] > " + message);

			AlertMediator mediator = Facade.RetrieveMediator<AlertMediator>();
			if (mediator != null)
			{
				(mediator.ViewComponent as GameObject).GetComponent<Alert>().Show(message);
				return;
			}

			// Kept, so an alert raised during a scene change outlives the load.
			GameObject alertBox = new GameObject("_Alert");
			Object.DontDestroyOnLoad(alertBox);
			alertBox.AddComponent<Alert>().Show(message);
			Facade.RegisterMediator(new AlertMediator(alertBox));
		}
	}
}
