using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;
using model.vo;
using model.vo.island;
using model.vo.legomodel;

namespace controller
{
	/// <summary>
	/// Puts the model just finished in the model builder into the world (a new build on its slot,
	/// a repair, or a micro build for the player to place), gives what it unlocks, saves and goes
	/// back to the island.
	/// </summary>
	public class ModelBuilderBuildCompletedCommand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			BuildStateProxy buildState = Facade.RetrieveProxy<BuildStateProxy>();
			LegoModelProxy legoModelProxy = Facade.RetrieveProxy<LegoModelProxy>();
			PlayerProxy playerProxy = Facade.RetrieveProxy<PlayerProxy>();
			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>();
			IslandData island = worldProxy.currentIsland;
			ModelGameData model = legoModelProxy.GetLegoModelGameData(buildState.currentModelId);

			if (buildState.isMicroBuild)
			{
				// Added as moveable: the island hands it to the player to put down.
				island.AddMicroBuild(model, buildState.buildWorldPosition);
			}
			else if (buildState.repairCount > 0)
			{
				island.SetModelRepaired(buildState.currentBuildSlotId);
			}
			else
			{
				island.SetModelBuild(buildState.currentBuildSlotId, model);
				island.StartYielding(buildState.currentBuildSlotId);
			}

			// Models whose auto-give names this one come with it.
			foreach (ModelGameData given in legoModelProxy.GetAutoGive(model.id))
			{
				playerProxy.AwardModel(given.id);
			}
			island.CheckObstacleStatus(playerProxy.GetUnlockedModelIds());
			Facade.RetrieveProxy<AchivementProxy>().AddModelBuild(model);
			Facade.RetrieveProxy<SaveLoadProxy>().Save();

			ChangeSceneVO changeSceneVO = new ChangeSceneVO();
			changeSceneVO.SceneId = worldProxy.currentIslandId;
			SendNotification("changeScene", changeSceneVO);
		}
	}
}
