/*
 * Holds every island parsed from world XML, keyed by id, and tracks which island is current. It
 * reacts to the reward and mission-complete events that islands raise. SetWorldData builds the
 * island set, subscribes the handlers and runs mission checks. SetState restores the current
 * island and each island's state from a saved WorldState, pulling model data and unlocked model
 * ids from other proxies. Dynamic missions are added to the current island by a weighted random
 * pick of goal type, favouring types with fewer open goals. Many members go through currentIsland,
 * which logs an error and returns null when the current id is not a key.
 */
using model.vo.state;
using model.vo.island;
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using model.vo.legomodel;
using System;
using model.vo;

namespace model
{
	public class WorldProxy : Proxy, IProxy
	{
		/// <summary>
		/// Hides the base NAME; this value is passed to the base constructor as the proxy's
		/// registered name.
		/// </summary>
		new public const string NAME = "WorldProxy";
		
		/// <summary>
		/// Keyed by each island's own id; SetWorldData replaces the whole dictionary.
		/// </summary>
		private Dictionary<string, IslandData> allIslands = new Dictionary<string, IslandData>();
		private int unawardedCount ;
		/// <summary>
		/// An empty id means no island is current; currentIsland then returns null.
		/// </summary>
		private string _currentIslandId = string.Empty;
		
		/// <summary>
		/// Merged into GetCurrentIslandMissions, read by GetUnawardedMission and emptied by
		/// ResetState.
		/// </summary>
		private Dictionary<string,MissionData> unawardedModelMission = new Dictionary<string, MissionData>();

		public WorldProxy() : base(NAME) {}
		/// <summary>
		/// SKU rewards granted by AwardSKU wait here until GetLatestRewardedSKU takes them from the
		/// front.
		/// </summary>
		public List<RewardData> _rewardedSKUs = new List<RewardData>();

		public void SetWorldData(XElement worldData) {
			// Descendants finds island elements at any depth; a duplicate id makes ToDictionary
			// throw before allIslands is reassigned.
			allIslands = worldData.Descendants("island")
				.Select(i => new IslandData(i) )
				.ToDictionary(d => d.id, d => d);
			
			AssignIslandDataEventHandlersAndCheckMissionStatus();
		}

		public void AssignIslandDataEventHandlersAndCheckMissionStatus () {
			foreach (IslandData data in allIslands.Values) {
				// Removing before adding keeps each handler attached once, even though ResetState
				// calls this method again.
				data.OnRewardPlayer -= HandleOnRewardPlayer;
				data.OnRewardPlayer += HandleOnRewardPlayer;
				data.OnMissionComplete -= HandleMissionComplete;
				data.OnMissionComplete += HandleMissionComplete;
			}
			
			// Runs after subscribing, so events the islands raise during the check reach the
			// handlers.
			CheckIslandsMissionStatus();
		}

		public void CheckIslandsMissionStatus() {
			foreach (IslandData data in allIslands.Values) {
				data.CheckMissionStatus();
			}
		}

		/// <summary>
		/// Collects open missions from every island in dictionary order.
		/// </summary>
		public List<MissionData> GetAllOpenMissions()
		{
			List<MissionData> missionData = new List<MissionData>();

			foreach(KeyValuePair<string, IslandData> item in allIslands)
			{
				missionData.AddRange(item.Value.GetOpenMissions());
			}

			return missionData;

		}

		/// <summary>
		/// Needs a valid current island, because currentIsland returns null otherwise.
		/// </summary>
		public List<string> GetCurrentModelsRequired () {
			return currentIsland.GetModelsRequired();
		}

		public WorldState GetWorldState() {
			WorldState state = new WorldState();
			
			state.currentIsland = currentIslandId;
			state.islandStates = new List<IslandState>();
			
			foreach (IslandData data in allIslands.Values) {
				state.islandStates.Add(data.GetState());
			}
			
			return state;
		}


		/// <summary>
		/// Keeps the island data but clears the current id, resubscribes, rechecks missions and
		/// drops unawarded missions.
		/// </summary>
		public void ResetState()
		{
			_currentIslandId = string.Empty;
			AssignIslandDataEventHandlersAndCheckMissionStatus();
			unawardedModelMission.Clear();

		}

		public void SetState(WorldState state) {
			// The current island is set before states are restored, so its visit and checks run on
			// the pre-restore data.
			SetCurrentIsland(state.currentIsland);
			foreach (IslandState islandState in state.islandStates) {
				// Every saved island id must be a key here, or the indexer throws
				// KeyNotFoundException.
				allIslands[islandState.id].SetState(islandState, Facade.RetrieveProxy<LegoModelProxy>().GetAllLegoModelGameData());						
				allIslands[islandState.id].CheckObstacleStatus(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
			}

			// Runs last, so the ratio in CheckDynamicMissions sees the restored missions.
			CheckDynamicMissions();
		}

		/// <summary>
		/// Looks up the model's SKU, then returns every model sharing it; an unknown id yields an
		/// empty list.
		/// </summary>
		public List<ModelGameData> GetSKUByModelId ( string modelId) {
			List<ModelGameData> dataList = new List<ModelGameData>();
			LegoModelProxy lmp = Facade.RetrieveProxy<LegoModelProxy>();
			ModelGameData modelData = lmp.GetModelGameData().Where(mgd => mgd.id == modelId).FirstOrDefault();
			if (modelData != null)
				dataList = lmp.GetModelGameData().Where( om => om.sku == modelData.sku).ToList();

			return dataList;
		}

		public List<ModelGameData> GetModelDataBySKU ( string skuId){
			LegoModelProxy lmp = Facade.RetrieveProxy<LegoModelProxy>();
			return lmp.GetModelGameData().Where( om => om.sku == skuId).ToList();
		}

		
		/// <summary>
		/// Only tracks the completion; a mission without a main goal is ignored, and BUILD events
		/// carry the mission id and required model.
		/// </summary>
		private void HandleMissionComplete(string sendFromIslandId, MissionData mission) {
			if (mission.GetMainGoal() == null) {
				return;
			}

			if (mission.GetMainGoal().type == GoalEnum.GOALTYPE.BUILD) {
				Facade.RetrieveProxy<TrackingProxy>().TrackEvent("Build Mission Complete " + mission.id, new Dictionary<string, string>(){{"modelId", mission.GetMainGoal().modelRequired}});
			} else if (mission.GetMainGoal().type == GoalEnum.GOALTYPE.CLEAR) {
				Facade.RetrieveProxy<TrackingProxy>().TrackEvent("Clear Mission Complete", false);
			}
		}
		
		private void HandleOnRewardPlayer(string sendFromIslandId, RewardData reward) {
			switch (reward.type) {
				case RewardEnum.REWARDTYPE.BLUEPRINT:
					// Awards every listed model, then rechecks obstacles on the current island
					// rather than the sending one.
					foreach (string modelIds in( reward.modelId)) {
						Debug.Log("Award Blueprint: " + modelIds);
						Facade.RetrieveProxy<PlayerProxy>().AwardModel(modelIds);						
					}
					currentIsland.CheckObstacleStatus( Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
					break;
				case RewardEnum.REWARDTYPE.BRICKS:
					// Bricks are added only when hasBeenAwarded is set.
					if(reward.hasBeenAwarded)
					{
						Facade.RetrieveProxy<EconomyProxy>().AddBricks(reward.brickAmount);
					}
					else
					{
						//NO AWARD!
					}
					break;
				case RewardEnum.REWARDTYPE.ISLAND:
					foreach (string islandIds in( reward.islandId)) {
						// Each listed island id must exist, or the indexer throws.
						allIslands[islandIds].isLocked = false;
					}
					break;
				case RewardEnum.REWARDTYPE.AUTOBUILD:
					// Uses only the first slot id and first model id, on the island that sent the
					// reward.
					allIslands[sendFromIslandId].SetModelBuild(reward.slotId.First(), Facade.RetrieveProxy<LegoModelProxy>().GetLegoModelGameData(reward.modelId.First()), true);
					break;
				case RewardEnum.REWARDTYPE.SLOT:

					foreach (string slotId in reward.slotId) {
						// Entries are read as island and slot joined by a colon. For example "a:b"
						// unlocks slot "b" on island "a"; entries with no colon, or with an
						// unknown island, are skipped.
						if (slotId.Contains(":")) {
							string[] data = slotId.Split(':');

							string islId = data[0];
							string slId = data[1];

							if (allIslands.ContainsKey(islId)) {
								allIslands[islId].GetBuildSlotData(slId).isLocked = false;
							}
						}
					}
					break;
				case RewardEnum.REWARDTYPE.DECORATION:
					break;
				case RewardEnum.REWARDTYPE.SKU:
					AwardSKU(reward);
					break;

			}
		}

		public void AwardSKU (RewardData reward) {
			PlayerProxy pp = Facade.RetrieveProxy<PlayerProxy>();

			List<ModelGameData> skuList = GetModelDataBySKU(reward.skuId);

			// If the player already owns the SKU, nothing is awarded or queued.
			if (pp.HasSKU(reward.skuId)) {
				return;
			}

			foreach (ModelGameData  gameData in skuList) {
				Facade.RetrieveProxy<PlayerProxy>().AwardModel(gameData.id);					
			}
			_rewardedSKUs.Add(reward);

		}

		public RewardData GetLatestRewardedSKU () {
			if (_rewardedSKUs.Count == 0) {
				return null;
			} else {
				// The oldest queued SKU is returned and taken off the queue; later ones wait for
				// the next call.
				RewardData reward = _rewardedSKUs[0];
				_rewardedSKUs.RemoveAt(0);
				return reward;
			}
		}

		#region Dynamic missions

		/// <summary>
		/// Returns early when there is no current island, so the currentIsland error is never
		/// logged from here.
		/// </summary>
		public void CheckDynamicMissions(bool doAdd = false) {
			if (!allIslands.ContainsKey(currentIslandId)) {
				return;
			}
			List<MissionData> dynamicMissions = currentIsland.GetDynamicMissions().Where(m => !m.isCompleted).ToList();
			var activeBuildSlots = currentIsland.GetAllBuildSlotData().Where(b => b.isBuildOn);
			// Open dynamic missions per slot with a build on; the divisor is at least 1. Example:
			// 2 open missions over 4 active slots gives 0.5.
			float ratio = dynamicMissions.Count / Math.Max((float)activeBuildSlots.Count(), 1);

			float rng = UnityEngine.Random.value;

			// doAdd forces an attempt; otherwise the ratio must be under the configured maximum
			// and the random roll under the configured chance.
			if (doAdd || (ratio < Config.MAX_DYNAMIC_MISSIONS_PR_BUILDSLOT && rng < Config.NEW_DYNAMIC_MISSION_CHANGE)) {
				AddNewDynamicMission(dynamicMissions);
			}
		}

		public void AddDynamicMission()
		{
			// Forces an attempt, skipping the ratio and chance tests.
			CheckDynamicMissions(true);
		}
		
		private bool AddNewDynamicMission(List<MissionData> dynamicMissions) {
		
			GoalEnum.GOALTYPE newGoalType = GoalEnum.GOALTYPE.NONE;
			
			// find the goaltype that has the fewest missions attached to it
			Dictionary<GoalEnum.GOALTYPE, int> amountInMissions = new Dictionary<GoalEnum.GOALTYPE, int>() {
				{GoalEnum.GOALTYPE.MICROBUILDS, 0},
				{GoalEnum.GOALTYPE.CLEAR, 0},
				{GoalEnum.GOALTYPE.REPAIR, 0},
				{GoalEnum.GOALTYPE.REBUILD, 0},
				{GoalEnum.GOALTYPE.REBUILD_SKU, 0}
			};

			
			// maxCountIndex ends as the highest count of any one type; goalsCount ends as the
			// total goal count.
			int maxCountIndex = 0;
			int goalsCount = 0;
			
			// find out how many instances of every missiontype in the current missions
			for (int i = 0; i < dynamicMissions.Count; i++) {
				for (int j = 0; j < dynamicMissions[i].goals.Length; j++) {
					GoalEnum.GOALTYPE type = dynamicMissions[i].goals[j].type;
					// Every goal of an open dynamic mission must have one of the five listed
					// types, or the indexer throws.
					amountInMissions[type]++;
					maxCountIndex = Mathf.Max(maxCountIndex, amountInMissions[type]);
					goalsCount++;
				}
			}
			
			// Each of the five types gets one extra share so that a type with no goals can still
			// be picked; goalsCount becomes the sum of the weights. Example: with no open dynamic
			// missions, maxCountIndex is 0 + 1 = 1, so every type weighs 1 and goalsCount is 5.
			goalsCount = amountInMissions.Values.Count * (maxCountIndex + 1) - goalsCount;
			maxCountIndex += 1;

			// The int overload excludes the upper bound, so rnd runs from 0 to goalsCount - 1.
			int rnd = UnityEngine.Random.Range(0, goalsCount);

			int cumulative = 0;
			// check random number against the distribution of mission types in the current missions list
			foreach (KeyValuePair<GoalEnum.GOALTYPE, int> pair in amountInMissions) {
				// A type's weight is maxCountIndex minus its own count, so rarer types get more
				// shares. Example: two CLEAR goals and nothing else gives maxCountIndex 3, weights
				// 3,1,3,3,3, cumulative 3,4,7,10,13, and rnd in 0..12: rnd 3 lands on CLEAR.
				cumulative += maxCountIndex - pair.Value;
				// The final cumulative equals goalsCount, which is above rnd, so one type is
				// always chosen.
				if (cumulative > rnd) {
					newGoalType = pair.Key;
					break;
				}
			}
			
			bool added = false;
			// try to add a mission of the selected type
			switch (newGoalType) {
				case GoalEnum.GOALTYPE.MICROBUILDS:
					added = AddNewMicrobuildMission();
					break;
				case GoalEnum.GOALTYPE.CLEAR:
					added = AddNewClearMission();
					break;
				case GoalEnum.GOALTYPE.REPAIR:
					added = AddNewRepairMission();
					break;
				case GoalEnum.GOALTYPE.REBUILD:
					added = AddNewRebuildMission();
					break;
				case GoalEnum.GOALTYPE.REBUILD_SKU:
					added = AddNewRebuildSKUMission();
					break;
			}

			if (added) {
				// After an add, obstacles are rechecked and the GUI refreshed.
				currentIsland.CheckObstacleStatus(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
				Facade.RetrieveMediator<view.MainGuiMediator>().UpdateDynamicMission();
			}

			return added;
		}
		
		public bool AddNewMicrobuildMission() {	
			// find build slot.
			LegoModelProxy lmp = Facade.RetrieveProxy<LegoModelProxy>();
			
			// Candidates are unlocked models in the MICROBUILD category.
			List<string> availableMicroBuildIds = Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds().Where(id => lmp.GetLegoModelGameData(id).category == ModelEnum.CATEGORY.MICROBUILD).ToList();
			
			List<BuildslotData> buildSlotsWithOutMission = currentIsland.GetActiveBuildslotsWithoutMicrobuildMission();

			if (buildSlotsWithOutMission.Count == 0) {
				return false;
			}
			
			// Shuffling makes the first qualifying slot a random one.
			buildSlotsWithOutMission.Shuffle();
			string buildSlotId = string.Empty;
			string modelRequired = string.Empty;
			
			foreach (BuildslotData data in buildSlotsWithOutMission) {
				// Model ids of microbuilds already placed on this slot, which are excluded from
				// the pick.
				var alreadyOnBuildSlot = currentIsland.GetMicrobuildsForBuildSlot(data.id).Select(m => m.modelGameData.id);

				List<string> missions = lmp.GetMicrobuildMission(data.modelGameData.id);
				// Slots with no microbuild list for their model are skipped.
				if (missions == null) {
					continue;
				}
				
				//collect all available and compatible microbuilds that are not already used in this zone
				List<string> availableAndCompatibleWithThisZone = missions.Where(d => !alreadyOnBuildSlot.Contains(d) && availableMicroBuildIds.Contains(d)).ToList();
				
				if (availableAndCompatibleWithThisZone.Count > 0) {
					buildSlotId = data.id;
					modelRequired = availableAndCompatibleWithThisZone.RandomElement();
					break;
				}
			}
			
			if (modelRequired == string.Empty) {
				return false;
			}



			// The extra id comes from GetRandomMicrobuildId and may be empty.
			if (currentIsland.AddNewMicroBuildMission(buildSlotId, modelRequired, GetRandomMicrobuildId())) {
				return true;
			}

			return false;
		}
		
		private bool AddNewClearMission() {
			// Unlocked models that can clear obstacles; one is picked at random.
			var unlockedClearers = Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds().Intersect(ObstacleEnum.MODEL_REQUIRED);
			
			if (unlockedClearers.Count() == 0) {
				return false;
			}
			
			string modelId = unlockedClearers.ElementAt(UnityEngine.Random.Range(0, unlockedClearers.Count()));
			
			return currentIsland.AddNewClearActivity(ObstacleEnum.GetObstacleCanClear(modelId), modelId, GetRandomMicrobuildId());
		}
		
		private bool AddNewRepairMission() {
			return currentIsland.AddNewRepairMission(GetRandomMicrobuildId());
		}

		private bool AddNewRebuildMission () {

			// Slots not broken, built on, unlocked and in the ANY category; ordering by a new Guid
			// picks one at random.
			var activeBuildSlots = currentIsland.GetActiveBuildslotsWithoutMicrobuildMission().Where(buildSlot => 
				!buildSlot.isBroken && buildSlot.isBuildOn && !buildSlot.isLocked && buildSlot.isInCategory(BuildslotEnum.CATEGORY.ANY));
			
			if (activeBuildSlots.Count() == 0) {
				return false;
			}

			BuildslotData data  = activeBuildSlots.OrderBy( x=> Guid.NewGuid()).Take(1).Single();

			return currentIsland.AddNewRebuildMission(data.id, data.modelGameData.id);
		}

		private bool AddNewRebuildSKUMission () {
			
			// Same filter as the rebuild mission, except broken slots are allowed.
			var activeBuildSlots = currentIsland.GetActiveBuildslotsWithoutMicrobuildMission().Where(buildSlot => 
			                                                                                         buildSlot.isBuildOn && !buildSlot.isLocked && buildSlot.isInCategory(BuildslotEnum.CATEGORY.ANY));
			
			if (activeBuildSlots.Count() == 0) {
				return false;
			}
			
			
			// The slot is picked before checking for unowned SKUs; if none remain, the pick is
			// discarded.
			BuildslotData data  = activeBuildSlots.OrderBy( x=> Guid.NewGuid()).Take(1).Single();
			SKUDynamicMissionsProxy dmProxy = Facade.RetrieveProxy<SKUDynamicMissionsProxy>();
			PlayerProxy pp = Facade.RetrieveProxy<PlayerProxy>();

			List<string> unownedSKUs = new List<string>();
			List<SKUDynamicMission> skuMissionList = dmProxy.GetEntries();
			foreach (SKUDynamicMission skuMissions in skuMissionList) {
				if (!pp.HasSKU(skuMissions.SKUId)) {
					unownedSKUs.Add(skuMissions.SKUId);	
				}
			}
			if (unownedSKUs.Count() == 0) {
				return false;
			}

			// A random SKU from the SKUDynamicMissionsProxy entries that the player does not yet
			// own.
			string skuId =  unownedSKUs.OrderBy( x=> Guid.NewGuid()).Take(1).Single();


			return currentIsland.AddNewRebuildSKUMission(data.id, skuId);
		}

		
		/// <summary>
		/// Returns a random microbuild the player has not unlocked, or an empty string.
		/// </summary>
		private string GetRandomMicrobuildId() {
			LegoModelProxy lmp = Facade.RetrieveProxy<LegoModelProxy>();
			
			IEnumerable<string> microbuildIds = lmp.GetAllLegoModelGameData().Values.Where(m => m.category == ModelEnum.CATEGORY.MICROBUILD).Select(m => m.id);
			
			IEnumerable<string> notAddedMicrobuilds = microbuildIds.Except(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds());
			
			int numUnlocked = microbuildIds.Count() - notAddedMicrobuilds.Count();
			
			// Example: 5 unlocked gives 0.7 / 2 = 0.35; with 4 or fewer unlocked the chance stays
			// 0.7.
			float chanceOfAddingNew = 0.7f / Mathf.Max(1, (numUnlocked-3));
			if (UnityEngine.Random.value < chanceOfAddingNew && notAddedMicrobuilds.Count() > 0) {
				return notAddedMicrobuilds.RandomElement();
			}
			
			return string.Empty;
		}
		#endregion
	
	
		public string currentIslandId {
			get { return _currentIslandId; }
		}
		
		/// <summary>
		/// Stores the id even when it is unknown; the visit and checks run only for a non-empty,
		/// existing id.
		/// </summary>
		public void SetCurrentIsland(string id) {
			_currentIslandId = id;
			
			if (currentIslandId != string.Empty && currentIsland != null) {
				currentIsland.AddVisit(DateTime.Now);
				currentIsland.CheckMissionStatus();
				currentIsland.CheckObstacleStatus( Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds() );
				CheckDynamicMissions();
			}			
		}
		
		/// <summary>
		/// Logs an error and returns null when the current id is not a key, the empty id included.
		/// </summary>
		public IslandData currentIsland {
			get {
				if (!allIslands.ContainsKey (currentIslandId)) {
					Debug.LogError("CurrentIsland with id '"+currentIslandId+"' does not exist");
					return null;
				}
				
				return allIslands [currentIslandId];
			}
		}
		
		public IslandData getIsland(string islandId) {
			if (!allIslands.ContainsKey (islandId)) {
				Debug.LogError("CurrentIsland with id '"+islandId+"' does not exist");
				return null;
			}
			
			return allIslands [islandId];
		}
		
		public List<string> GetAllIslandIds() {
			return allIslands.Select(d => d.Value.id).ToList();
		}
		
		public List<IslandData> GetAllIslandData() {
			return allIslands.Values.ToList();
		}
		
		public Dictionary<string, bool> GetIslandUnlockState() {
			// True means unlocked.
			return allIslands.ToDictionary(i => i.Key, i => !i.Value.isLocked);
		}
		
		public void UnlockAllIslands() {
			List<IslandData> allData = GetAllIslandData();
			
			foreach (IslandData d in allData) {
				d.isLocked = false;
			}
			
			ChangeSceneVO vo = new ChangeSceneVO();
			
			// Needs a current island, because currentIsland may return null.
			vo.SceneId = currentIsland.id;
			
			SendNotification("changeScene", vo);
		}

		public List<MissionData> GetCurrentIslandMissions() {
			// Union drops duplicate missions under default equality.
			return currentIsland.GetAllMissions().Union(unawardedModelMission.Values).ToList();
		}

		public MissionData GetUnawardedMission(string id) {
			// Returns null only when the dictionary is empty; otherwise a missing id makes the
			// indexer throw KeyNotFoundException.
			if(unawardedModelMission == null || unawardedModelMission.Values.Count == 0)
			{
				UnityEngine.Debug.LogWarning("GetUnawardedMission returns null! " + id);
				return null;
			}
			return unawardedModelMission[id];
		}
		
	}
}
