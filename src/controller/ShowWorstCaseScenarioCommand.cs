using System.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;
using model.vo;
using model.vo.island;
using model.vo.legomodel;

namespace controller
{
	/// <summary>
	/// Debug stress test: every unlocked slot of the current island gets the most expensive model
	/// it allows, then the island reloads with all of them.
	/// </summary>
	public class ShowWorstCaseScenarioCommand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>();
			LegoModelProxy legoModelProxy = Facade.RetrieveProxy<LegoModelProxy>();
			IslandData island = worldProxy.currentIsland;

			// The island reloads first, so that it tears down what it shows.
			ChangeSceneVO changeSceneVO = new ChangeSceneVO();
			changeSceneVO.SceneId = worldProxy.currentIslandId;
			SendNotification("changeScene", changeSceneVO);

			foreach (BuildslotData slot in island.GetAllBuildSlotData().Where(s => !s.isLocked))
			{
				ModelGameData model = CompleteMissionCommand.ModelsAllowed(legoModelProxy, slot).OrderByDescending(m => m.price).FirstOrDefault();
				if (model != null)
				{
					island.SetModelBuild(slot.id, model);
				}
			}
		}
	}
}
