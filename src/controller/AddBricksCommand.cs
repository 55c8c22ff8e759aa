using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;

namespace controller
{
	/// <summary>
	/// Debug: adds bricks to the player's wallet.
	/// </summary>
	public class AddBricksCommand : SimpleCommand
	{
		private const int DEBUG_BRICKS = 100;

		public override void Execute(INotification note)
		{
			Facade.RetrieveProxy<EconomyProxy>().AddBricks(DEBUG_BRICKS);
		}
	}
}
