using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;

namespace controller
{
	/// <summary>
	/// Debug: tries to add a dynamic mission to the current island now.
	/// </summary>
	public class AddDynamicMissionCommand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			Facade.RetrieveProxy<WorldProxy>().AddDynamicMission();
		}
	}
}
