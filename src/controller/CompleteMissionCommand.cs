using System.Collections.Generic;
using System.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using model;
using model.vo;
using model.vo.island;
using model.vo.legomodel;

namespace controller
{
	/// <summary>
	/// Debug: meets every goal of the current island's first open mission through the island
	/// data, as the player would, so the mission completes and hands out its rewards. The island
	/// then reloads to show it.
	/// </summary>
	public class CompleteMissionCommand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>();
			LegoModelProxy legoModelProxy = Facade.RetrieveProxy<LegoModelProxy>();
			IslandData island = worldProxy.currentIsland;
			MissionData mission = island.GetOpenMissions().FirstOrDefault();
			if (mission == null)
			{
				Debug.Log("[CompleteMissionCommand] > No open mission on " + island.id);
				return;
			}

			// The island reloads first, so that it tears down what it shows.
			ChangeSceneVO changeSceneVO = new ChangeSceneVO();
			changeSceneVO.SceneId = worldProxy.currentIslandId;
			SendNotification("changeScene", changeSceneVO);

			foreach (GoalData goal in mission.goals)
			{
				switch (goal.type)
				{
					case GoalEnum.GOALTYPE.BUILD:
						if (!island.GetBuildSlotData(goal.slotId).isBuildOn)
						{
							List<ModelGameData> models = goal.modelRequired != string.Empty
								? ResolveModels(legoModelProxy, goal.modelRequired)
								: ModelsAllowed(legoModelProxy, island.GetBuildSlotData(goal.slotId));
							island.SetModelBuild(goal.slotId, models.First());
						}
						break;
					case GoalEnum.GOALTYPE.REPAIR:
						island.SetModelRepaired(goal.slotId);
						break;
					case GoalEnum.GOALTYPE.CLEAR:
						island.SetObstacleCleared(goal.obstacleId);
						break;
					case GoalEnum.GOALTYPE.MICROBUILDS:
						AddMicroBuilds(island, goal, legoModelProxy.GetLegoModelGameData(goal.microbuildRequired));
						break;
					case GoalEnum.GOALTYPE.REBUILD:
						island.SetModelBuild(goal.slotId, ModelsAllowed(legoModelProxy, island.GetBuildSlotData(goal.slotId)).First(m => m.id != goal.rebuild));
						break;
					case GoalEnum.GOALTYPE.REBUILD_SKU:
						island.SetModelBuild(goal.slotId, worldProxy.GetModelDataBySKU(goal.rebuildSKU).First(m => m.category != ModelEnum.CATEGORY.MICROBUILD));
						break;
				}
			}
			island.CheckMissionStatus();
		}

		/// <summary>
		/// Every model that may stand on a slot: its entries name a model or a build slot category,
		/// and micro builds go beside slots, not on them.
		/// </summary>
		public static List<ModelGameData> ModelsAllowed(LegoModelProxy legoModelProxy, BuildslotData slot)
		{
			return slot.modelsAllowed.SelectMany(entry => ResolveModels(legoModelProxy, entry))
				.Where(m => m.category != ModelEnum.CATEGORY.MICROBUILD).ToList();
		}

		private static List<ModelGameData> ResolveModels(LegoModelProxy legoModelProxy, string modelIdOrCategory)
		{
			BuildslotEnum.CATEGORY category = BuildslotEnum.ParseCategory(modelIdOrCategory);
			if (category != BuildslotEnum.CATEGORY.NONE)
			{
				return legoModelProxy.GetLegoModelGameDataBuildslotCategory(category);
			}
			List<ModelGameData> models = new List<ModelGameData>();
			ModelGameData model;
			if (legoModelProxy.GetAllLegoModelGameData().TryGetValue(modelIdOrCategory, out model))
			{
				models.Add(model);
			}
			return models;
		}

		/// <summary>
		/// Puts the goal's micro builds down on its slot, which links them to it.
		/// </summary>
		private static void AddMicroBuilds(IslandData island, GoalData goal, ModelGameData microBuild)
		{
			Vector3 position = island.GetBuildSlotData(goal.slotId).position;
			for (int i = 0; i < goal.microbuildsRequiredAmount; i++)
			{
				island.AddMicroBuild(microBuild, position);
				// The one just added has the highest id. Moving it links it to the slots nearby;
				// fixing it in place checks the missions.
				string id = island.GetAllMicroBuildData().Select(m => int.Parse(m.id)).Max().ToString();
				island.MoveMicroBuild(id, position, true);
				island.MoveMicroBuild(id, position, false);
			}
		}
	}
}
