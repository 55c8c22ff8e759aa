/*
 * Drives the island scene by forwarding lifecycle, input, GUI and reward notifications to the
 * Island component. It also turns the Island's events into proxy changes and notifications. State
 * is shared through proxies: the world proxy holds the island data, and the build state proxy
 * carries the chosen model, slot, camera and build kind into the "ModelBuilder" scene.
 * "onSceneChanged" must come first, since it sets currentIslandData, which the load, start,
 * teardown and GUI handlers read. On "teardownScene", live positions and vehicle route state are
 * written back into that data.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using view.components.island;
using view.components.sound;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using model;
using model.vo;
using model.vo.island;
using model.vo.legomodel;
	
namespace view
{
	public class IslandMediator : StandardMediator
	{
		// Cannonical name of the Mediator
		public new const string NAME = "IslandMediator";
		
		/// <summary>
		/// Proxies are looked up in OnRegister, so handlers using them rely on registration having
		/// run.
		/// </summary>
		LegoModelProxy legoModelProxy;
		EconomyProxy economyProxy;
		BuildStateProxy buildStateProxy;
		WorldProxy worldProxy;
		/// <summary>
		/// Set on "onSceneChanged" from the world proxy; null before that.
		/// </summary>
		IslandData currentIslandData;
		/// <summary>
		/// Taken from the view GameObject in the constructor, so the Island component must already
		/// be attached.
		/// </summary>
		Island currentIsland;

		public IslandMediator(object viewComponent) : base(NAME, viewComponent)
		{
			currentIsland = this.GetScriptComponent() as Island;
		}

		public Island GetCurrentIsland()
		{
			return currentIsland;
		}

		public override void OnRegister()
		{
			base.OnRegister();
			var script = GetGameObject().GetComponent<view.components.island.Island>();
			script.OnClearObstacle += HandleOnClearObstacle;
			currentIsland.OnDebugButtonClicked += HandleOnDebugButtonClicked;
			currentIsland.OnChangeMode += HandleOnChangeMode;
			currentIsland.OnClickBrick += HandleOnClickRewardBrick;
			currentIsland.OnVehicleMoveMissionStart += HandleOnVehicleMoveMissionStart;
			currentIsland.OnMoveMicroBuild += HandleOnMoveMicroBuild;
			currentIsland.OnAllDecorationsAwarded += HandleOnAllDecorationsAwarded;
			currentIsland.LockInput += CurrentIsland_LockInput;
			currentIsland.OnSKURewardFound += CurrentIsland_OnSKURewardFound;
			currentIsland.OnBuildZoomComplete += HandleOnBuildZoomComplete;
			// Shows the obstacle-inactive message through the main GUI mediator with the id the
			// island reports.
			currentIsland.OnClearInactive += id => Facade.RetrieveMediator<MainGuiMediator>().ShowObstacleInactive(id);
			legoModelProxy = Facade.RetrieveProxy<LegoModelProxy>("LegoModelProxy");
			economyProxy = Facade.RetrieveProxy<EconomyProxy>("EconomyProxy");
			buildStateProxy  = Facade.RetrieveProxy<BuildStateProxy>("BuildStateProxy");
			worldProxy = Facade.RetrieveProxy<WorldProxy>();
		}

		private void CurrentIsland_OnSKURewardFound(object sender, SKURewardEvent e)
		{
			// Hands the event's reward data to the SKU award panel.
			Facade.RetrieveMediator<SKUAwardPanelMediator>().Show(e.RewardData);
		}

		public void OnSKURewardAnimationDone()
		{
			//the current way the reward animation is built currently prevents the island from having any control over it. So once it is done, it will ask to see if there are 
			//more decorations to be awarded, if not, then it resumes the regular way
			currentIsland.CheckUnawardedDecorations();
		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> interests = new List<string>();
			interests.Add("onSceneChanged");
			interests.Add("teardownScene");
			interests.Add("onSceneLoadStart");
			interests.Add("onSceneLoadComplete");
			interests.Add("onSceneStart");
			interests.Add("input");
			interests.Add("guiEvent");
			interests.Add("brick_reward");
			return interests;
		}
		
		public override void HandleNotification(PureMVC.Interfaces.INotification note)
		{
			switch ( note.Name )
			{
				case "onSceneChanged":
					// Every later case reads currentIslandData, so this notification has to arrive
					// before them.
					currentIslandData = (Facade.RetrieveProxy("WorldProxy") as WorldProxy).currentIsland;
					GetScriptComponent().InitializeScene();

					break;

				case "teardownScene":
				{
					var microbuildslots = currentIsland.GetAllMicrobuilds();
					foreach (var microslot in microbuildslots)
					{
						// Each microbuild's stored position is written back through
						// MoveMicroBuild, passing false where the move handler passes true.
						var microbuild = currentIslandData.GetmicrobuildData(microslot.id);
						currentIslandData.MoveMicroBuild(microbuild.id, microbuild.position, false);	// make sure all microbuilds saved to life bar
					}

					//cleared obstacles
					var obstacles = currentIsland.GetAllObstacles();
					foreach (var obstacle in obstacles)
					{
						if (obstacle.HasModel())
						{
							//moving cleared boarstacles back into store, so it can be restocked when we come back
							currentIslandData.SetObstaleReadyToBeCleared(obstacle.id);
						}
					}

					// save each slot's model
					var allbuildSlotsInTheIsland = currentIsland.GetAllBuildSlot();
					for(int i = 0; i < allbuildSlotsInTheIsland.Length; ++i)
					{
						var buildSlot = allbuildSlotsInTheIsland[i];
						var buildSlotData = currentIslandData.GetBuildSlotData(buildSlot.id);
						// Only slots with a built model are saved. Vehicles may overwrite the
						// position stored first.
						if(buildSlotData.isBuildOn) 
						{
							// stash postion
							buildSlotData.currentModelPosition = buildSlot.model.transform.position;
							// Creatures also keep the destination they were heading to.
							if(buildSlotData.modelGameData.category == ModelEnum.CATEGORY.CREATURE)
							{
								var creature = buildSlot.model.GetComponent<Creature>();
								buildSlotData.currentModelTargetPosition = creature.GetCurrentTargetDestination();
							}
							if(buildSlotData.modelGameData.category == ModelEnum.CATEGORY.VEHICLE)
							{
								var vehicle = buildSlot.model.GetComponent<Vehicle>();
								// A moving vehicle saves route, sub-route index, waypoint index,
								// position and Time.time at teardown so its trip can be restored.
								if(buildSlotData.isMoving)
								{
									buildSlotData.currentModelRoute = vehicle.CurrentRoute;
									buildSlotData.currentRouteSubRoute = vehicle.CurrentSubRouteIndex;
									buildSlotData.currentRouteWaypoint = vehicle.CurrentTargetIndex;
									buildSlotData.currentModelPosition = vehicle.GetPosition();
									buildSlotData.currentRouteTime = Time.time;
								}
								else
								{
									//we need to persist the position since vechiles are moved away in mission listeners
									buildSlotData.currentModelPosition = vehicle.ParentBuildSlot.transform.position;
								}
							}

						}
					}

					// give player rewards they didn't click..
					currentIsland.CollectRemainingRewardBricks();
					// Stops the "model" sound group as the last teardown step.
					SoundManager.instance.StopSounds("model");
				}
				break;
				case "onSceneLoadStart":
					// fade other sounds out
					SetSoundGroupVolume("music"    , 0.4f);
					SetSoundGroupVolume("ambience" , 0.05f);
					break;
				case "onSceneLoadComplete":
					// Picks the first mission whose id lacks "giveaway". LINQ First throws when
					// none exists, so the island needs at least one such mission.
					var firstMainMission = currentIslandData.GetAllMissions().Where((m)=>!m.id.Contains("giveaway")).First();
					currentIsland.gameObject.SetActive(true);

					string unlockBuildSlotId = string.Empty;
					//highlight the microbuild for the main mission if it's the main one
					if(!firstMainMission.isCompleted)
					{
						unlockBuildSlotId = firstMainMission.GetMainGoal().slotId;
					}

					currentIsland.ShowIsland(currentIslandData, legoModelProxy.GetAllLegoModelVOs(), unlockBuildSlotId);
					break;
				
				case "onSceneStart":
					SetSoundGroupVolume("music", 1f);

					// Music and ambience names derive from the island id; both loop and fade over
					// 2 seconds.
					var musicSound = new SoundVO(view.components.sound.SoundNames.GetIslandMusicName(currentIslandData.id));
					musicSound.loop = true;
					musicSound.fadeTime = 2.0f;
					SendNotification("StartSound", musicSound );

					var ambientSound = new SoundVO(view.components.sound.SoundNames.GetIslandAmbienceName(currentIslandData.id));
					ambientSound.loop = true;
					ambientSound.fadeTime = 2.0f;
					SendNotification("StartSound", ambientSound);

					SetSoundGroupVolume("ambience" , 0.1f);
					
					// A rail position of exactly 0 counts as unset. For example, 0 becomes the
					// island's cameraStartOffset, while a stored 0.5 is kept.
					if (buildStateProxy.islandCameraPosition.railPosition == 0.0f)
					{
						buildStateProxy.islandCameraPosition.railPosition = currentIslandData.cameraStartOffset;
					}

					currentIsland.SetCameraPosition(buildStateProxy.islandCameraPosition);

					//update cached slot positions in island data
					var buildslots = currentIsland.GetAllBuildSlot();					
					// Slot positions are cached into the island data after the camera has been
					// placed.
					foreach(var buildSlot in buildslots)
					{
						currentIslandData.SetBuildSlotposition(buildSlot.id, buildSlot.transform.position);
					}
					break;

				case "brick_reward":
					var rewardVO = note.Body as RewardVO;
					currentIsland.HandleSpawnRewardBrick(rewardVO);
					break;

				case "input":
					var inputVO = note.Body as InputVO;
					currentIsland.HandleInput(inputVO);
				break;

				case "guiEvent":
					var guiVO = note.Body as GuiVO;
					// The island handles every GUI event first; the switch below adds extra work
					// for some types.
					currentIsland.HandleGui(guiVO);
					switch(guiVO.type)
					{
						case GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT:
							// Re-pushes the island data so the component shows the change.
							currentIsland.UpdateIslandData(currentIslandData);
							break;
						
						case GuiVO.GUI_TYPE.PLACE_MICRO_BUILD:
							currentIsland.UpdateIslandData(currentIslandData);
							currentIsland.CelebrateMicrobuild(guiVO);
							break;

						case GuiVO.GUI_TYPE.BUILD:
							// A slot id of "microbuild" is skipped here; micro builds take the
							// BUILD_MICRO_BUILD path.
							if(guiVO.buildSlotId != "microbuild")
							{
								HandleOnBuildButtonClicked(guiVO.buildSlotId, guiVO.legoModelId);
							}
							break;

						case GuiVO.GUI_TYPE.REPAIR:
								HandleOnRepairButtonClicked(guiVO.buildSlotId, guiVO.legoModelId);
							break;

						case GuiVO.GUI_TYPE.BUILD_MICRO_BUILD:
							// Records a micro build at the island's best microbuild position with
							// zoom reset to 0. The scene changes once the model asset is present.
							buildStateProxy.currentModelId = guiVO.legoModelId;			
							buildStateProxy.repairCount = -1;
							buildStateProxy.currentBuildSlotId = guiVO.buildSlotId;
							buildStateProxy.buildWorldPosition = currentIsland.GetBestMicrobuildPosition();
							buildStateProxy.isMicroBuild = true;
							buildStateProxy.islandCameraPosition.zoomLevel = 0f;
							buildStateProxy.islandCameraPosition.worldPosition = buildStateProxy.buildWorldPosition;

							if(!legoModelProxy.HasModel(guiVO.legoModelId))
							{
								// Removing before adding keeps a single subscription even if this
								// case runs again before loading ends.
								legoModelProxy.OnAssetLoaded -= HandleOnAssetLoaded;
								legoModelProxy.OnAssetLoaded += HandleOnAssetLoaded;
								legoModelProxy.LoadModel(guiVO.legoModelId);
							}
							else
							{
								onModelsLoaded();
							}
							break;
					}
					break;
			}
		}

		ISceneRoot GetScriptComponent()
		{
			return GetGameObject().GetComponent<view.components.island.Island>();
		}

		public void CollectRemainingRewardBricks()
		{
			currentIsland.CollectRemainingRewardBricks();
		}
		
		GameObject GetGameObject()
		{
			return ViewComponent as GameObject;
		}

		public override void OnRemove()
		{
			ViewComponent = null;
		}

		private void CurrentIsland_LockInput(bool shouldLock)
		{
			// True sends "guiLockInput", false sends "guiUnlockInput".
			var notif = shouldLock ? "guiLockInput" : "guiUnlockInput";
			SendNotification(notif);
		}

		private void HandleOnDebugButtonClicked(string id)
		{
			switch(id)
			{
				case "cheat" :
					// "cheat" adds 10 bricks. "planes" puts one fixed model on every unlocked slot
					// and then refreshes the island.
					economyProxy.AddBricks(10);
				break;
				case "planes" : 
					var allslots = currentIslandData.GetAllBuildSlotData().Where( b => b.isLocked == false);
					foreach(var buildSlot in allslots)
					{
						currentIslandData.SetModelBuild(buildSlot.id, legoModelProxy.GetLegoModelGameData("31020_Biplane"));
					}
					currentIsland.UpdateIslandData(currentIslandData);
					break;
				case "newmicrobuild" :
					worldProxy.AddNewMicrobuildMission();
					currentIslandData.CheckObstacleStatus(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
					break;
				case "buildmicrobuild" :
					// Adds a microbuild, flags a micro build with zoom reset, then reloads the
					// current island scene.
					worldProxy.currentIsland.AddMicroBuild(legoModelProxy.GetLegoModelGameData("Palmtree"), currentIsland.GetBestMicrobuildPosition());
					
					buildStateProxy.islandCameraPosition = currentIsland.GetCameraPosition();
					buildStateProxy.islandCameraPosition.zoomLevel = 0f;
					buildStateProxy.isMicroBuild = true;
					
					var changeSceneVO = new ChangeSceneVO();
					changeSceneVO.SceneId = worldProxy.currentIslandId;
					SendNotification("changeScene", changeSceneVO);
				break;
			}
		}

		/// <summary>
		/// A normal build sets repairCount to -1 and uses the slot's position as build position,
		/// then goes straight to the builder scene.
		/// </summary>
		private void HandleOnBuildButtonClicked(string slotId, string modelId)
		{			
			buildStateProxy.currentModelId = modelId;
			buildStateProxy.repairCount = -1;
			buildStateProxy.currentBuildSlotId = slotId;
			buildStateProxy.buildWorldPosition = currentIsland.GetBuildSlot(slotId).transform.position;	
			buildStateProxy.isMicroBuild = false;
			HandleOnBuildZoomComplete(slotId);
		}

		private void HandleOnRepairButtonClicked(string slotId, string modelId)
		{			
			buildStateProxy.currentModelId = modelId;
			// A repair carries the slot's broken module count instead of -1 and leaves
			// buildWorldPosition as it was.
			buildStateProxy.repairCount = currentIslandData.GetBuildSlotData(slotId).brokenModules;
			buildStateProxy.currentBuildSlotId = slotId;
			buildStateProxy.isMicroBuild = false;
			HandleOnBuildZoomComplete(slotId);
		}

		/// <summary>
		/// Records the connected slot, then follows the normal build path.
		/// </summary>
		private void HandleOnStartMicroBuild(string slotId, string modelId, string connectedTo)
		{
			buildStateProxy.currentConnectedBuildSlotId = connectedTo;
			HandleOnBuildButtonClicked(slotId, modelId);
		}

		/// <summary>
		/// Fires for each loaded asset and checks the chosen model rather than the loaded id. It
		/// unsubscribes before continuing, so the follow-up runs once.
		/// </summary>
		private void HandleOnAssetLoaded(string id, LegoModelVO model)
		{
			if(legoModelProxy.HasModel(buildStateProxy.currentModelId))
			{
				legoModelProxy.OnAssetLoaded -= HandleOnAssetLoaded;
				onModelsLoaded();
			}
		}

		/// <summary>
		/// Micro builds switch to the builder with zero camera offsets. Other builds zoom the
		/// island to the slot, passing the model VO.
		/// </summary>
		private void onModelsLoaded()
		{
			if(buildStateProxy.isMicroBuild)
			{
				buildStateProxy.islandCameraPosition = currentIsland.GetCameraPosition();
				buildStateProxy.buildCameraOffset = Vector3.zero;
				buildStateProxy.buildCameraRotationOffset = Vector3.zero;
				var changeSceneVO = new ChangeSceneVO();
				
				changeSceneVO.SceneId = "ModelBuilder";
				SendNotification("changeScene", changeSceneVO);
			}
			else
			{
				currentIsland.ZoomToBuildslot(buildStateProxy.currentBuildSlotId, legoModelProxy.GetLegoModelVO(buildStateProxy.currentModelId, false));
			}
		}

		/// <summary>
		/// Snapshots the camera position plus the offset and direction from the slot, then requests
		/// the "ModelBuilder" scene.
		/// </summary>
		private void HandleOnBuildZoomComplete(string slotId)
		{
			buildStateProxy.islandCameraPosition = currentIsland.GetCameraPosition();
			buildStateProxy.buildCameraOffset = currentIsland.GetCameraOffsetFromSlot(slotId);
			buildStateProxy.buildCameraRotationOffset = currentIsland.GetCameraDirectionFromSlot(slotId);

			var changeSceneVO = new ChangeSceneVO();
			changeSceneVO.SceneId = "ModelBuilder";
			SendNotification("changeScene", changeSceneVO);
		}

		private void HandleOnClearObstacle(string obstacleId, string clearedBy)
		{
			// Marks the obstacle in the island data, then refreshes the island from it.
			currentIslandData.SetObstaleReadyToBeCleared(obstacleId);
			currentIsland.UpdateIslandData(currentIslandData);
		}

		private void HandleOnChangeMode(IslandEnum.MODE mode, string id)
		{
			// Packs the mode, the selected id and all current slots, obstacles, microbuilds and
			// exits into one VO for listeners.
			var islandModeVO = new IslandModeVO();
			islandModeVO.mode = mode;
			islandModeVO.id = id;
			islandModeVO.buildslots = currentIsland.GetAllBuildSlot();
			islandModeVO.obstacles = currentIsland.GetAllObstacles();
			islandModeVO.microbuildslots = currentIsland.GetAllMicrobuilds();
			islandModeVO.exits = currentIsland.GetAllExits();
			
			NotifyModeChange(islandModeVO);
			NotifySoundOnChange(mode);
		}

		private void NotifySoundOnChange(IslandEnum.MODE mode)
		{
			var soundVO = new SoundVO(string.Empty);
			soundVO.groupId = "ambience";
			// Ambience goes to 0.3 in EDIT mode and 0.5 in any other mode.
			soundVO.volume = mode == IslandEnum.MODE.EDIT ? 0.3f : 0.5f;
			SendNotification("ChangeSound", soundVO);
		}

		private void NotifyModeChange(IslandModeVO islandModeVO)
		{
			SendNotification("changeIslandMode", islandModeVO);

			// Only MODEL mode goes on to check whether the selected id names an empty build slot.
			if(islandModeVO.mode != IslandEnum.MODE.MODEL) { return; }

			// FirstOrDefault gives null when no build slot has this id, and then no extra
			// notification is sent.
			var buildSlot = islandModeVO.buildslots.Where( s => s.id == islandModeVO.id).FirstOrDefault();
			if(buildSlot != null && !buildSlot.isBuildOn)
			{
				SendNotification("onEmptyBuildSlotSelected", islandModeVO);
			}
		}

		private void HandleOnCatchCritter(int rewardAmount)
		{
			economyProxy.AddBricks(rewardAmount);
		}

		private void HandleOnClickRewardBrick(int rewardAmount)
		{
			economyProxy.AddBricks(rewardAmount);
		}

		private void HandleOnVehicleMoveMissionStart(string slotId)
		{
			// Marks the slot's model as moving in the world proxy's current island data, with time
			// 0.
			worldProxy.currentIsland.SetModelMoving(slotId , true , 0.0f);
		}

		private void HandleOnVehicleMoveMissionEnd(string slotId)
		{
			worldProxy.currentIsland.SetModelMoving(slotId ,false , 0.0f);
		}

		private void HandleOnMoveMicroBuild(string id)
		{
			var microbuildData = currentIslandData.GetmicrobuildData(id);
			// The old position is read before being overwritten, so the notification carries both.
			var oldPosition = microbuildData.position;
			microbuildData.position = currentIsland.GetMicrobuild(id).transform.position;
			currentIslandData.MoveMicroBuild(id, microbuildData.position, true);

			var vo = new MoveMicrobuildVO();
			vo.microBuildData = microbuildData;
			vo.lastPosition = oldPosition;
			SendNotification("moveMicroBuild", vo);
		}

		//This happens when a player builds on the moon, which for the moment is the last island
		private void HandleOnAllDecorationsAwarded(string none)
		{
			// Persists game state through the save/load proxy.
			Facade.RetrieveProxy<SaveLoadProxy>().Save();
		}
	}
}
