using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;

namespace controller
{
	/// <summary>
	/// Debug: gives the player the blueprint of every model.
	/// </summary>
	public class AwardAllModels : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			PlayerProxy playerProxy = Facade.RetrieveProxy<PlayerProxy>();
			foreach (string modelId in Facade.RetrieveProxy<LegoModelProxy>().GetAllLegoModelGameData().Keys)
			{
				playerProxy.AwardModel(modelId);
			}
			// New blueprints may let obstacles be cleared.
			Facade.RetrieveProxy<WorldProxy>().currentIsland.CheckObstacleStatus(playerProxy.GetUnlockedModelIds());
		}
	}
}
