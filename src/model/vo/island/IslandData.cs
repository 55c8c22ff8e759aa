/*
 * Keeps the live model of one island, built from an XML element: missions, build slots, obstacles,
 * decorations, exits, activities and microbuilds, each in a dictionary keyed by id. GetState
 * copies the current values into an IslandState, and SetState restores them. SetState first drops
 * dynamic missions and obstacles and then re-creates them from the saved state. Game actions such
 * as building, repairing, moving, clearing obstacles and placing microbuilds change the matching
 * entry and then call CheckMissionStatus. CheckMissionStatus activates missions, tests their
 * goals, applies rewards and raises the delegate events. The AddNew methods add generated missions
 * whose ids start with "Dynamic_".
 */
using System;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using model.vo.state;
using model.vo.legomodel;


namespace model.vo.island {
	public class IslandData {

		/// <summary>
		/// Raised by ActivateRewards once for each reward of a completed mission, after that
		/// reward's type-specific handling, with this island's id.
		/// </summary>
		public delegate void RewardEvent (string islandId, RewardData reward);
		public RewardEvent OnRewardPlayer;

		/// <summary>
		/// Raised by SetModelBuild only for builds that are not autobuilds, after mission status
		/// has been rechecked.
		/// </summary>
		public delegate void ModelEvent (string islandId, ModelGameData data);
		public ModelEvent OnModelBuild;

		/// <summary>
		/// Raised by CheckMissionStatus when a mission's goals first all hold, after its rewards
		/// have been activated.
		/// </summary>
		public delegate void MissionEvent(string islandId, MissionData data);
		public MissionEvent OnMissionComplete;

		/// <summary>
		/// Holds both the missions from XML and the dynamic ones added at runtime, which are marked
		/// isDynamic and discarded and rebuilt by SetState.
		/// </summary>
		private Dictionary<string,MissionData> missionData;
		private Dictionary<string,BuildslotData> buildslotData;
		private Dictionary<string,ObstacleData> obstacleData;
		private Dictionary<string,DecorationData> decorationData;
		private Dictionary<string,ExitData> exitData;
		private Dictionary<string, ActivityData> activityData;
		/// <summary>
		/// Starts empty and is filled by AddMicroBuild and SetState. Its keys are integer strings
		/// from GetNextMicrobuildId.
		/// </summary>
		private Dictionary<string, MicrobuildData> microbuildData;
		private string _id;


		/// <summary>
		/// Requires an id attribute and at least one camera descendant, because First() throws on
		/// an empty sequence. ToDictionary throws if two elements of one kind share an id. A
		/// missing "locked" attribute means locked, a missing "bought" means not bought, and a
		/// missing price means 0.
		/// </summary>
		public IslandData(XElement data){

			lastVisit = DateTime.Now;
			numVisits = 0;

			_id = data.Attribute("id").Value;

			isLocked = data.AttributeValueOrDefault("locked", "true").ToLower() == "true";
			isBought = data.AttributeValueOrDefault("bought", "false").ToLower() == "true";
			price = int.Parse(data.AttributeValueOrDefault("price", "0"));

			// Parsing with the invariant culture makes an offset like "1.5" read the same on every
			// system locale.
			cameraStartOffset = float.Parse(data.Descendants("camera").First().AttributeValueOrDefault("start-offset", "0"), System.Globalization.CultureInfo.InvariantCulture);

			// Descendants searches the whole subtree, so matching elements are collected at any
			// depth.
			missionData = data.Descendants("mission").Select(m => new MissionData(m)).ToDictionary(d => d.id, d => d);
			// Stamps the owning island's id on every XML mission.
			foreach (KeyValuePair<string,MissionData> m in missionData) {
				m.Value.islandId = id;
			}
			buildslotData = data.Descendants("buildslot").Select(b => new BuildslotData(b)).ToDictionary(d => d.id, d => d);
			obstacleData = data.Descendants("obstacle").Select(o => new ObstacleData(o)).ToDictionary(d => d.id, d => d);
			decorationData = data.Descendants("decoration").Select(de => new DecorationData(de)).ToDictionary(d => d.id, d => d);
			exitData = data.Descendants("exit").Select(e => new ExitData(e)).ToDictionary(d => d.id, d => d);
			activityData = data.Descendants("activity").Select(a => new ActivityData(a)).ToDictionary(d => d.id, d => d);
			microbuildData = new Dictionary<String, MicrobuildData>();
		}

		public string id{
			get{ return _id; }
		}


		public DateTime lastVisit{ get; set; }
		
		public int numVisits{ get; set; }

		public bool isLocked{ get; set; }

		public bool isBought{ get; set; }

		public int price{ get; set; }

		public float cameraStartOffset{ get; set; }


		/// <summary>
		/// Builds a fresh snapshot from the current dictionaries, and each entry supplies its own
		/// state object. Activities, price and cameraStartOffset are not written into the snapshot.
		/// </summary>
		public IslandState GetState(){
			IslandState state = new IslandState();
			state.id = id;
			state.isLocked = isLocked;
			state.isBought = isBought;
			state.lastVisit = lastVisit;
			state.numVisits = numVisits;

			state.missionStates = new List<MissionState>();
			foreach(KeyValuePair<string,MissionData> m in missionData){
				state.missionStates.Add(m.Value.GetState());
			}

			state.buildSlotStates = new List<BuildslotState>();
			foreach(KeyValuePair<string,BuildslotData> b in buildslotData){
				// The build slot with id "microbuild" is left out of the saved slot states.
				if(b.Value.id != "microbuild"){
					state.buildSlotStates.Add(b.Value.GetState());
				}
			}

			state.obstacleStates = new List<ObstacleState>();
			foreach(KeyValuePair<string,ObstacleData> o in obstacleData){
				state.obstacleStates.Add(o.Value.GetState());
			}

			state.decorationStates = new List<DecorationState>();
			foreach(KeyValuePair<string,DecorationData> d in decorationData){
				state.decorationStates.Add(d.Value.GetState());
			}

			state.exitStates = new List<ExitState>();
			foreach(KeyValuePair<string,ExitData> ex in exitData){
				state.exitStates.Add(ex.Value.GetState());
			}
		
			state.microBuildStates = new List<MicrobuildState>();
			foreach(KeyValuePair<string,MicrobuildData> mb in microbuildData){
				state.microBuildStates.Add(mb.Value.GetState());
			}

			return state;
		}


		/// <summary>
		/// The order matters: dynamic entries are removed first so that the saved ones can be added
		/// back without duplicate-key exceptions. The method then copies island flags, applies each
		/// saved entry and rechecks missions. Model ids are resolved through modelGameDatas, which
		/// must contain every non-empty id or the indexer throws.
		/// </summary>
		public void SetState(IslandState state, Dictionary<string, ModelGameData> modelGameDatas){

			// The ids are collected into a list first, because removing from a dictionary while
			// enumerating it would throw.
			List<string> dynamicObstacleIds = obstacleData.Values.Where(o => o.isDynamic).Select(o => o.id).ToList();
			foreach(string id in dynamicObstacleIds){
				obstacleData.Remove (id);
			}

			List<string> dynamicMissionIds = missionData.Values.Where(o => o.isDynamic).Select(o => o.id).ToList();
			foreach(string id in dynamicMissionIds){
				missionData.Remove (id);
			}

			this.isLocked = state.isLocked;
			this.isBought = state.isBought;
			this.lastVisit = state.lastVisit;
			this.numVisits = state.numVisits;

			// A dynamic mission gets a blank MissionData, which the common lookup below then
			// fills. A saved non-dynamic mission that has no XML counterpart is only logged and
			// skipped.
			foreach(MissionState m in state.missionStates){
				if (m.isDynamic) {
					MissionData dynamicMissionData = new MissionData ();
					dynamicMissionData.id = m.id;
					missionData.Add (dynamicMissionData.id, dynamicMissionData);
				}
				if (!missionData.ContainsKey (m.id)) {
					Debug.LogWarning ("Missing mission: " + m.id);
				} else {
					missionData [m.id].SetState (m);
				}

			}

			foreach(BuildslotState b in state.buildSlotStates){
				if(!buildslotData.ContainsKey(b.id)){
					Debug.LogWarning("buildslotData doesn not contian: " + b.id);
				} else {
					// An empty modelId leaves the slot's current model in place before its state
					// is applied.
					if(b.modelId != string.Empty){
						buildslotData[b.id].modelGameData = modelGameDatas[b.modelId];
					}
					buildslotData[b.id].SetState(b);
				}
			}

			foreach(ObstacleState o in state.obstacleStates){
				// A dynamic obstacle is rebuilt from its saved state and added. It then also
				// passes through the same lookup as the XML obstacles.
				if (o.isDynamic) {
					ObstacleData dynamicObstacleData = new ObstacleData();
					dynamicObstacleData.id = o.id;
					dynamicObstacleData.SetState(o);
					obstacleData.Add(dynamicObstacleData.id, dynamicObstacleData);
				}

				if (!obstacleData.ContainsKey (o.id)) {
					Debug.LogWarning ("objstacledata not containkey: " + o.id);
				} else {
					obstacleData [o.id].SetState (o);
				}
			}

			foreach(DecorationState d in state.decorationStates){
				if(!decorationData.ContainsKey(d.id)){
					Debug.LogWarning("decorationData not containkey: " + d.id);
				} else {
					decorationData[d.id].SetState(d);
				}
			}

			foreach(ExitState e in state.exitStates){
				if(!exitData.ContainsKey(e.id)){
					Debug.LogWarning("exitData not containkey: " + e.id);
				} else {
					exitData[e.id].SetState(e);
				}
			}

			// Microbuilds come only from the saved state, so the ones already there are dropped.
			microbuildData.Clear();
			// Every saved microbuild becomes a new entry, and two saved entries with the same id
			// would make Add throw.
			foreach(MicrobuildState mb in state.microBuildStates){
				MicrobuildData newData = new MicrobuildData();
				newData.SetState(mb);
				if(mb.modelId != string.Empty){
					newData.modelGameData = modelGameDatas[mb.modelId];
				}
				microbuildData.Add(newData.id, newData);
			}

			// Rechecking here completes any mission whose goals the restored state already
			// satisfies, and that activates rewards and raises events during loading.
			CheckMissionStatus ();
		}
		
		/// <summary>
		/// Does nothing while the island is locked. It makes one pass over the missions. An
		/// inactive mission becomes active when all its dependencies are completed. An active,
		/// incomplete mission whose goals all hold is completed, rewarded and announced. A mission
		/// visited before its dependency completes in the same pass stays inactive until the next
		/// call.
		/// </summary>
		public void CheckMissionStatus(){

			if( isLocked ){
				return;
			}

			foreach(MissionData mission in missionData.Values){
				if(!mission.isActive){
					mission.isActive = CheckMissionDependencies(mission.missionDependencies);
				}
				if(!mission.isCompleted && mission.isActive){
					if(CheckGoalsComplete(mission)){
						mission.isCompleted = true;
						ActivateRewards(mission);
						if(OnMissionComplete != null){
							OnMissionComplete( id, mission );
						}
					}
				}
			}

		}

		/// <summary>
		/// Recomputes playerCanClear for every obstacle: it is true exactly when the obstacle's
		/// modelRequired is in availableModels.
		/// </summary>
		public void CheckObstacleStatus(List<string> availableModels){
			foreach(ObstacleData obstacle in obstacleData.Values){
				obstacle.playerCanClear = availableModels.Contains(obstacle.modelRequired);
			}
		}

		/// <summary>
		/// An empty list means the mission is free to activate. Otherwise every listed mission must
		/// exist, since GetMissionData throws on an unknown id, and must be completed.
		/// </summary>
		private bool CheckMissionDependencies(List<string> missionIds){
			if(missionIds.Count() == 0){	// this mission has no dependency on other missions
				return true;
			}
			foreach(string missionId in missionIds){
				if(!GetMissionData( missionId ).isCompleted){
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// ANDs every goal's result into complete, so a mission with no goals counts as complete.
		/// For example, a met REPAIR goal plus an unmet BUILD goal gives false.
		/// </summary>
		private bool CheckGoalsComplete(MissionData mission){
			GoalData[] goals = mission.goals;
			bool complete = true;
			foreach(GoalData goal in goals){
				switch(goal.type){
				case GoalEnum.GOALTYPE.REPAIR:
					// A repair goal needs a model on the slot that is no longer broken.
					complete &= buildslotData[goal.slotId].isBuildOn && !buildslotData[goal.slotId].isBroken;
					break;
				case GoalEnum.GOALTYPE.BUILD:
					if(!buildslotData.ContainsKey(goal.slotId)){
						Debug.LogWarning("Trying to access missing build slot with id '" + goal.slotId + "' in mission '" + mission.id + "'");
					}
					complete &= buildslotData[goal.slotId].isBuildOn;
					break;
				case GoalEnum.GOALTYPE.CLEAR:
					if( !obstacleData.ContainsKey(goal.obstacleId)){
						Debug.LogWarning("Trying to access missing obstacle with id '" + goal.obstacleId + "'");
					}
					complete &= obstacleData[goal.obstacleId].isCleared;
					break;
				case GoalEnum.GOALTYPE.MICROBUILDS:
					// When the goal's slot has no model built, this goal leaves complete
					// unchanged.
					BuildslotData b = GetBuildSlotData( goal.slotId );
					if( b.isBuildOn ){
						if( b.modelGameData.category == ModelEnum.CATEGORY.BUILDING ){
							if( microbuildData != null && goal != null ){
								// For a building, only microbuilds connected to this slot with the
								// required model id count. For example, a required amount of 2
								// with one matching connected microbuild gives false.
								int count = 0;

								foreach( MicrobuildData buildData in microbuildData.Values ) {
									if( buildData.connectedBuildSlotIds == null ) {
									} else {
										if( buildData.connectedBuildSlotIds.Contains( goal.slotId )) {
											if( buildData.modelGameData.id == goal.microbuildRequired ) {
												count++;
											}	
										}
									}
								}
								complete &= count >= goal.microbuildsRequiredAmount;
							} else {
								Debug.LogWarning("Islanddata CheckGoalsComplete didnt have data... "+goal  +" "+ (goal != null ? goal.slotId : "nullas" ) );
							}
						} else if( b.modelGameData.category == ModelEnum.CATEGORY.CREATURE ){
							// For a creature, every microbuild on the island with the required
							// model id counts, whatever it is connected to.
							complete &= microbuildData.Where( m => m.Value.modelGameData.id == goal.microbuildRequired).Count() >= goal.microbuildsRequiredAmount;
						}
					}
					break;
				case GoalEnum.GOALTYPE.REBUILD:
					// Holds once the slot's model id differs from goal.rebuild, which
					// AddNewRebuildMission sets to the model that was on the slot at creation.
					complete &= goal.rebuild != buildslotData[goal.slotId].modelGameData.id;
					break;
				case GoalEnum.GOALTYPE.REBUILD_SKU:
					// Holds when the model on the slot has exactly the requested SKU.
					complete &= goal.rebuildSKU == buildslotData[goal.slotId].modelGameData.sku;
					break;
				case GoalEnum.GOALTYPE.CELEBRATION:
					// A celebration goal has no condition of its own, so it keeps the other goals'
					// result.
					complete &= true;
					break;
				}
			}
			return complete;
		}

		/// <summary>
		/// Each reward is handled by its type, and OnRewardPlayer is then raised for every reward,
		/// including ISLAND and SKU rewards that change nothing here.
		/// </summary>
		private void ActivateRewards(MissionData mission){
			foreach(RewardData reward in mission.rewards){
				switch(reward.type){
				// Only the first listed slot is used. That slot is locked, given the reward's
				// broken-module count and has its yield reset with 10.
				case RewardEnum.REWARDTYPE.AUTOBUILD:
					reward.hasBeenAwarded = true;
					string slotId = reward.slotId.First();
					BuildslotData data = GetBuildSlotData( slotId );
					data.isLocked = true;
					data.brokenModules = reward.autoBrokenModules;
					data.ResetYield(10);
					break;
				case RewardEnum.REWARDTYPE.SLOT:
					reward.hasBeenAwarded = true;
					foreach(string listedSlotId in reward.slotId){
						if( reward.activate ){
							if( !listedSlotId.Contains(":") ){	// ignore if this is an exclusive build and not a direct id.
								GetBuildSlotData( listedSlotId ).isLocked = false;
							}
						} else {
							// When activate is false, every listed id is locked and its model
							// cleared, including ids that contain a colon.
							GetBuildSlotData( listedSlotId ).isLocked = true;
							GetBuildSlotData( listedSlotId ).modelGameData = null;
						}
					}
					break;
				case RewardEnum.REWARDTYPE.EXIT:
					reward.hasBeenAwarded = true;
					foreach(string exitId in reward.exitId){
						GetExitData( exitId ).isLocked = false;
					}
					break;
				case RewardEnum.REWARDTYPE.ISLAND:
					break;
				case RewardEnum.REWARDTYPE.OBSTACLE:
					reward.hasBeenAwarded = true;
					foreach(string obstacleId in reward.obstacleId){
						GetObstacleData( obstacleId ).isLocked = false;
					}
					break;
				case RewardEnum.REWARDTYPE.BLUEPRINT:
					// Non-automatic blueprint rewards stay unawarded, so GetUnawardedRewards keeps
					// listing them.
					if( reward.autoAward ){
						reward.hasBeenAwarded = true;
					} else {
						reward.hasBeenAwarded = false;
					}
					break;
				case RewardEnum.REWARDTYPE.DECORATION:
					foreach(string decoId in reward.decorationId){
						DecorationData decoData = GetDecorationData(decoId);
						// The reward is redirected to the first part that is still locked, so
						// parts unlock one at a time, and the unlock below applies to that part.
						if(decoData.HasParts()){	// only the first part should be locked at a time.
							foreach(string partId in decoData.parts){
								DecorationData partDecoData = GetDecorationData(partId);
								if(partDecoData.isLocked){
									// The enclosing foreach keeps iterating the array it started
									// with, so replacing the field does not disturb the loop.
									// Listeners later receive only the chosen part's id.
									reward.decorationId = new string[]{partId};
									decoData = partDecoData;
									break;
								}
							}
						}
						if(reward.autoAward){
							decoData.isLocked = false;
						}
					}
					reward.hasBeenAwarded = reward.autoAward;
					break;
				case RewardEnum.REWARDTYPE.BRICKS:
					if(reward.autoAward){
						reward.hasBeenAwarded = true;
					} else {
						reward.hasBeenAwarded = false;
					}
					break;
				case RewardEnum.REWARDTYPE.SKU:
					break;
				}
				if(OnRewardPlayer != null){
					OnRewardPlayer(id, reward);
				}
			}
		}
		
		/// <summary>
		/// Counts the visit and stores the caller's timestamp rather than reading the clock.
		/// </summary>
		public void AddVisit( DateTime now ){
			this.numVisits++;
			this.lastVisit = now;
		}

		public void SetBuildSlotposition( string id, Vector3 pos ){
			GetBuildSlotData( id ).position = pos;
		}

		public List<BuildslotData> GetAllBuildSlotData(){
			return buildslotData.Values.ToList();
		}

		/// <summary>
		/// Unknown ids are logged and return null. Callers such as ActivateRewards dereference the
		/// result directly.
		/// </summary>
		public BuildslotData GetBuildSlotData( string slotId ){
			if( !buildslotData.ContainsKey( slotId ) ){
				Debug.LogWarning("No buildslot with id '" + slotId + "' in islanddata '" + id + "'");
				return null;
			}
			return buildslotData[slotId];
		}

		/// <summary>
		/// Returns the model's full yieldMax, not the amount accumulated, and then resets the
		/// slot's yield with the default argument.
		/// </summary>
		public int HarvestBuildSlot( string id ){
			int amount = buildslotData[id].modelGameData.yieldMax;
			buildslotData[id].ResetYield();
			return amount;
		}

		public bool HasMissionData( string missionId ){
			return missionData.ContainsKey( missionId );
		}

		/// <summary>
		/// Unlike the other getters, an unknown id is logged and the dictionary indexer then
		/// throws.
		/// </summary>
		public MissionData GetMissionData( string missionId ){
			if( !missionData.ContainsKey( missionId ) ){
				Debug.LogWarning("No mission with id '" + missionId + "' in islanddata '" + id + "'");
			}
			return missionData[missionId];
		}
		
		/// <summary>
		/// Lists the not-yet-awarded rewards of completed missions. These include the BLUEPRINT,
		/// BRICKS and DECORATION rewards whose autoAward was false.
		/// </summary>
		public List<RewardData> GetUnawardedRewards(){
			return missionData.Where(m => m.Value.isCompleted).SelectMany(m => m.Value.rewards).Where( r => !r.hasBeenAwarded).ToList();
		}

		public ObstacleData GetObstacleData( string obstacleId ){
			if( !obstacleData.ContainsKey( obstacleId ) ){
				Debug.LogWarning("No obstacle with id '" + obstacleId + "' in islanddata '" + id + "'");
				return null;
			}
			return obstacleData[obstacleId];
		}

		public List< ObstacleData > GetAllObstacleData(){
			return obstacleData.Values.ToList();
		}

		public DecorationData GetDecorationData( string decoId ){
			if( !decorationData.ContainsKey( decoId ) ){
				Debug.LogWarning("No decoration with id '" + decoId + "' in islanddata '" + id + "'");
				return null;
			}
			return decorationData[decoId];
		}

		public List< ExitData > GetAllExitData(){
			return exitData.Values.ToList();
		}
		
		public ExitData GetExitData( string exitId ){

			if( !exitData.ContainsKey( exitId ) ){
				Debug.LogWarning("No exit with id '" + exitId + "' in islanddata '" + id + "'");
				return null;
			}
			return exitData[exitId];
		}

		public ActivityData GetActivityData( string id ) {
			return activityData[ id ];
		}

		public List <ActivityData> GetAllActivityData() {
			return activityData.Values.ToList();
		}
		/// <summary>
		/// Returns slots that are built, unlocked and hold a building or creature, excluding any
		/// slot named by a goal of an incomplete mission. AddNewRepairMission uses this so it does
		/// not pile a second mission onto one slot.
		/// </summary>
		public List<BuildslotData> GetActiveBuildslotsWithoutMicrobuildMission(){
			List<string> slotsWithAMission = missionData.Where(s => !s.Value.isCompleted).SelectMany(d => d.Value.goals).Select(g => g.slotId).ToList();
			IEnumerable<BuildslotData> activeBuildSlots = buildslotData.Values.Where(b => b.isBuildOn && !slotsWithAMission.Contains(b.id) && !b.isLocked && (b.modelGameData.category == ModelEnum.CATEGORY.BUILDING || b.modelGameData.category == ModelEnum.CATEGORY.CREATURE));
			return activeBuildSlots.ToList();
		}

		public List<MicrobuildData> GetMicrobuildsForBuildSlot( string id ){
			List<MicrobuildData> retval = new List<MicrobuildData>();
			foreach(MicrobuildData data in microbuildData.Values){
				if(data.connectedBuildSlotIds == null){
					Debug.LogWarning("Microbuilddata.connectedBuildSlotIds was null in islanddata: " + data + " " + id);
				} else if(data.connectedBuildSlotIds.Contains( id )){
					retval.Add(data);
				}
			}
			return retval;
		}

		/// <summary>
		/// Adds an active mission that needs one microbuild of the given model near the slot and
		/// pays 8 bricks. An optional blueprint reward is added for a non-empty model id. It
		/// returns false only if the generated id already exists.
		/// </summary>
		public bool AddNewMicroBuildMission(string slotId, string microbuildId, string blueprintReward){
			RewardData brickReward = new RewardData(){ brickAmount = 8, rewardTargetBuildSlot = slotId };

			GoalData goal = new GoalData();
			goal.type = GoalEnum.GOALTYPE.MICROBUILDS;
			goal.slotId = slotId;
			goal.microbuildRequired = microbuildId;
			goal.microbuildsRequiredAmount = 1;

			MissionData newMission = CreateNewDynamicBaseMission ();
			newMission.goals = new List<GoalData>(){ goal }.ToArray();
			newMission.rewards = new List<RewardData>(){ brickReward }.ToArray();

			if(blueprintReward != string.Empty){
				newMission.AddReward( GetBluePrintReward (blueprintReward) );
			}

			if( !missionData.ContainsKey( newMission.id ) ){
				missionData.Add( newMission.id, newMission);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The new obstacle takes the mission's generated id, so the CLEAR goal, the brick reward
		/// target and the obstacle all share one id. The obstacle is marked dynamic, so SetState
		/// discards it along with dynamic missions.
		/// </summary>
		public bool AddNewClearActivity(string modelId, string requiredToRemoveId, string blueprintReward){
			MissionData newMission = CreateNewDynamicBaseMission();
			GoalData goal = new GoalData();
			goal.type = GoalEnum.GOALTYPE.CLEAR;
			goal.obstacleId = newMission.id;

			RewardData brickReward = new RewardData(){brickAmount = 5, rewardTargetObstacle = goal.obstacleId};

			newMission.goals = new List<GoalData>(){goal}.ToArray();
			newMission.rewards = new List<RewardData>(){brickReward}.ToArray();

			if(blueprintReward != string.Empty){
				newMission.AddReward( GetBluePrintReward (blueprintReward) );
			}

			if( !missionData.ContainsKey( newMission.id ) ){
				missionData.Add( newMission.id, newMission);
				ObstacleData newObstacle = new ObstacleData();
				newObstacle.isDynamic = true;
				newObstacle.isLocked = false;
				newObstacle.id = goal.obstacleId;
				newObstacle.modelRequired = requiredToRemoveId;
				newObstacle.modelId = modelId;

				obstacleData.Add( newObstacle.id, newObstacle );
				return true;
			}
			return false;
		}

		/// <summary>
		/// Records the current model so that the REBUILD goal holds once something else is built on
		/// the slot. The mission is added without an id check, and the method always returns true.
		/// </summary>
		public bool AddNewRebuildMission(string slotId, string currentModelId){
			MissionData newMission = CreateNewDynamicBaseMission();
			GoalData goal = new GoalData();
			goal.type = GoalEnum.GOALTYPE.REBUILD;
			goal.rebuild = currentModelId;
			goal.slotId = slotId;
			goal.obstacleId = newMission.id;
			
			RewardData brickReward = new RewardData(){brickAmount = 5, rewardTargetBuildSlot = goal.slotId};
			
			newMission.goals = new List<GoalData>(){goal}.ToArray();
			newMission.rewards = new List<RewardData>(){brickReward}.ToArray();
			
			missionData.Add( newMission.id, newMission);
			return true;
		}

		public bool AddNewRebuildSKUMission(string slotId, string skuId){
			MissionData newMission = CreateNewDynamicBaseMission();
			GoalData goal = new GoalData();
			goal.type = GoalEnum.GOALTYPE.REBUILD_SKU;
			goal.rebuildSKU = skuId;
			goal.slotId = slotId;
			
			// Pays no bricks but carries the SKU id for listeners of OnRewardPlayer.
			RewardData brickReward = new RewardData(){brickAmount = 0, skuId = skuId, rewardTargetBuildSlot = goal.slotId};
			
			newMission.goals = new List<GoalData>(){goal}.ToArray();
			newMission.rewards = new List<RewardData>(){brickReward}.ToArray();
			
			missionData.Add( newMission.id, newMission);
			return true;
		}

		/// <summary>
		/// The GUID-based id keeps dynamic missions distinct. Marking the mission active lets
		/// CheckMissionStatus test its goals without a dependency check.
		/// </summary>
		private MissionData CreateNewDynamicBaseMission(){
			MissionData newMission = new MissionData {
				id = "Dynamic_" + Guid.NewGuid(),
				isDynamic = true,
				isActive = true,
				islandId = id
			};
			return newMission;
		}

		/// <summary>
		/// Returns false when no eligible slot holds an unbroken building. Otherwise it picks one
		/// at random and breaks 2 to 5 modules, because UnityEngine's integer Random.Range excludes
		/// the maximum. It then adds a REPAIR mission for that slot paying 5 bricks.
		/// </summary>
		public bool AddNewRepairMission(string blueprintReward){
			List<BuildslotData> validSlots = GetActiveBuildslotsWithoutMicrobuildMission();
			if(validSlots.Count == 0){
				return false;
			}

			IEnumerable<BuildslotData> buildingSlots = validSlots.Where(b => b.isBuildOn && !b.isBroken && b.modelGameData.category == ModelEnum.CATEGORY.BUILDING);
			if(buildingSlots.Count() == 0){ 	// there are no building slots to break
				return false;
			}

			BuildslotData buildingSlot = buildingSlots.RandomElement();
			buildingSlot.brokenModules = UnityEngine.Random.Range(2,6);

			MissionData newMission = CreateNewDynamicBaseMission ();

			GoalData goal = new GoalData();
			goal.type = GoalEnum.GOALTYPE.REPAIR;
			goal.slotId = buildingSlot.id;
			goal.repairedRequired = true;
			
			RewardData brickReward = new RewardData(){brickAmount = 5, rewardTargetBuildSlot = goal.slotId};

			newMission.goals = new List<GoalData>(){goal}.ToArray();
			newMission.rewards = new List<RewardData>(){brickReward}.ToArray();
			
			if(blueprintReward != string.Empty){
				newMission.AddReward( GetBluePrintReward (blueprintReward) );
			}

			if( !missionData.ContainsKey( newMission.id ) ){
				missionData.Add( newMission.id, newMission);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only modelId is set on the new reward. Every other field keeps its default.
		/// </summary>
		private RewardData GetBluePrintReward(string modelId){
			return new RewardData(){ modelId = new string[]{ modelId } };
		}
		
		public List<MissionData> GetDynamicMissions(){
			return missionData.Values.Where(m => m.isDynamic).ToList();
		}
		public List<MissionData> GetAllMissions(){
			return missionData.Values.ToList();
		}
		
		public List<MissionData> GetOpenMissions(){
			return missionData.Values.Where(m => m.isActive && !m.isCompleted).ToList();
		}

		public MicrobuildData GetmicrobuildData(string id){
			return microbuildData[id];
		}

		public void SetModelBuild(string id, ModelGameData modelgamedata){
			SetModelBuild(id, modelgamedata, false);
		}
		/// <summary>
		/// Resets the slot, assigns the model and rechecks missions before notifying listeners. An
		/// autobuild skips the event and instead resets yield with 50.
		/// </summary>
		public void SetModelBuild(string id, ModelGameData modelgamedata, bool autobuild){
			buildslotData[id].Reset ();
			buildslotData[id].modelGameData = modelgamedata;
			CheckMissionStatus ();

			if(!autobuild && OnModelBuild != null){
				OnModelBuild( this.id, modelgamedata);
			}
			if(autobuild){
				buildslotData[id].ResetYield(50);
			}
		}

		/// <summary>
		/// Clearing the broken modules and rechecking is what lets a REPAIR goal on this slot
		/// complete.
		/// </summary>
		public void SetModelRepaired(string id){
			buildslotData[id].brokenModules = 0;
			CheckMissionStatus ();
		}

		/// <summary>
		/// Stopping a move marks the slot's move mission complete and forces route progress to 1,
		/// whatever progress was passed.
		/// </summary>
		public void SetModelMoving(string id, bool value, float progress = 0){
			buildslotData[id].isMoving = value;
			buildslotData[id].currentRouteProgress = progress;

			if(!value){
				buildslotData[id].moveMissionComplete = true;
				buildslotData[id].currentRouteProgress = 1f;
			}
			CheckMissionStatus ();
		}

		public List<MicrobuildData> GetAllMicroBuildData(){
			return microbuildData.Values.ToList();
		}

		/// <summary>
		/// The new microbuild is movable and gets the next integer id. Its slot connections are set
		/// by MoveMicroBuild.
		/// </summary>
		public void AddMicroBuild(ModelGameData modelgamedata, Vector3 position){
			MicrobuildData data = GetNewMicrobuildData(modelgamedata);
			data.position = position;
			data.moveable = true;
			microbuildData.Add(data.id, data);
		}

		public void RemoveMicroBuild(string id){
			microbuildData.Remove(id);
		}

		/// <summary>
		/// While movable, connections are rebuilt from scratch. A built slot connects if it lies
		/// within Config.MICROBUILDSLOT_CONNECTION_DISTANCE, and a built creature slot connects at
		/// any distance. For example, with a limit of 5, a building 3 units away connects and one 7
		/// away does not. Placing the microbuild (moveable false) keeps the last connections and
		/// rechecks missions.
		/// </summary>
		public void MoveMicroBuild(string id, Vector3 pos, bool moveable){
			MicrobuildData data = GetmicrobuildData(id);
			data.position = pos;
			data.moveable = moveable;
			if(moveable){
				data.connectedBuildSlotIds = new List<string>();
				foreach( KeyValuePair<string,BuildslotData> buildslotdata in buildslotData ) {
					float dist = Vector3.Distance(buildslotdata.Value.position,data.position);
					if( buildslotdata.Value.isBuildOn ) {
						if( dist < Config.MICROBUILDSLOT_CONNECTION_DISTANCE || buildslotdata.Value.modelGameData.category == ModelEnum.CATEGORY.CREATURE ) {
							data.connectedBuildSlotIds.Add( buildslotdata.Value.id );
						}
					}
				}
			} else {
				CheckMissionStatus();
			}
		}

		private MicrobuildData GetNewMicrobuildData(ModelGameData modelgamedata){
			return new MicrobuildData(){ id = GetNextMicrobuildId(), modelGameData = modelgamedata };
		}

		/// <summary>
		/// Every existing id must parse as an int. The result is the maximum plus one, so ids "0"
		/// and "4" give "5", and an empty set gives "0".
		/// </summary>
		private string GetNextMicrobuildId() {
			int maxId = -1;
			foreach(KeyValuePair<string, MicrobuildData> data in microbuildData){
				maxId = Mathf.Max(int.Parse(data.Value.id), maxId);
			}
			return (maxId + 1).ToString();
		}

		/// <summary>
		/// Starts the slot yielding by resetting its yield with 20.
		/// </summary>
		public void StartYielding(string id){
			buildslotData[id].ResetYield(20);
		}

		public void StartDelivery(string id) {
			buildslotData[id].isMoving = true;
		}

		public void RemoveObstacle(string obstacleId){
			obstacleData.Remove( obstacleId );
		}

		public void SetObstaleReadyToBeCleared(string obstacleId){
			obstacleData[obstacleId].isReadyToBeCleared = true;
		}

		/// <summary>
		/// Marking an obstacle cleared rechecks missions, so a CLEAR goal on it can complete right
		/// away.
		/// </summary>
		public void SetObstacleCleared( string obstacleId ){
			obstacleData[obstacleId].isCleared = true;
			CheckMissionStatus ();
		}

		/// <summary>
		/// Collects the model ids used by microbuilds and built slots plus those of auto-build
		/// rewards. Union and Distinct leave each id once.
		/// </summary>
		public List<string> GetModelsRequired(){
			IEnumerable<string> microbuildDataIds = microbuildData.Values.Select(slot => slot.modelGameData.id);
			IEnumerable<string> buildslotDataIds = buildslotData.Values.Where(slot => slot.isBuildOn).Select(slot => slot.modelGameData.id);
			IEnumerable<string> rewardIds = missionData.SelectMany(m => m.Value.rewards).Where(r => r.autoBuild).SelectMany( r => r.modelId);
			return microbuildDataIds.Union(buildslotDataIds).Union(microbuildDataIds).Union(rewardIds).Distinct().ToList();
		}

	}
}
