using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace controller
{
	/// <summary>
	/// Debug: quits the application.
	/// </summary>
	public class QuitGameCommand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			Application.Quit();
		}
	}
}
