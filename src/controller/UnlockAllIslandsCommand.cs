using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;

namespace controller
{
	/// <summary>
	/// Debug: unlocks every island; the current island reloads to show it.
	/// </summary>
	public class UnlockAllIslandsCommand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			Facade.RetrieveProxy<WorldProxy>().UnlockAllIslands();
		}
	}
}
