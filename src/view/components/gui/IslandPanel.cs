using System.Linq;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using view.components.sound;
using view.components.island;
using model.vo.legomodel;
using model.vo.island;


namespace view.components.gui
{
	/// <summary>
	/// MonoBehaviour on the panel widget; the bubble templates it looks up in Awake must be its
	/// children.
	/// </summary>
	public class IslandPanel : MonoBehaviour 
	{
		/// <summary>
		/// The id means different things per event: a slot id, an obstacle id, a mission id or an
		/// island id, as each Handle* method passes on.
		/// </summary>
		public delegate void IslandGuiEvent(string id);

		/// <summary>
		/// View components, searched linearly by GetBuildSlot; their data is kept separately, keyed
		/// by id.
		/// </summary>
		private BuildSlot[] buildslots = new BuildSlot[0];
		private Dictionary<string,BuildslotData> buildslotsData = new Dictionary<string,BuildslotData>();
		
		/// <summary>
		/// Replaced wholesale by UpdateObstacles; Update walks this array round-robin using
		/// curObsId.
		/// </summary>
		private Obstacle[] obstacles = new Obstacle[0];
		private ObstacleData[] obstacleData = new ObstacleData[0];

		private List<IslandExit> exits;
		private List<ExitData> exitData;

		/// <summary>
		/// Looked up by a blueprint reward's first model id when the reward window opens, so
		/// SetBlueprints must have supplied that key.
		/// </summary>
		private Dictionary<string, ModelGameData> modelgamedata;
        private Dictionary<string, LegoModelVO> legomodelVO;
		/// <summary>
		/// Holds only active missions, because UpdateMissions filters them before storing.
		/// </summary>
		private List<MissionData> missions;
		/// <summary>
		/// Per-slot mission lists; Update reads only index 0 of a slot's list, which is the most
		/// recently inserted non-dynamic mission if the slot has one.
		/// </summary>
		private Dictionary<string, List<MissionData>> slotMissions = new Dictionary<string, List<MissionData>>();
		private BuildButton buildIcon;
		
		/// <summary>
		/// Key scheme: bare slot id for build-here, repair, attention, happy and reward bubbles;
		/// "c_" + obstacle id for clear bubbles; "ac_" + owner id for accept-clear bubbles;
		/// prefixed slot id for rebuild bubbles; exit data id for exits. Bubbles that share a bare
		/// slot id share one entry, so the first one created for a slot holds it until it is
		/// cleared.
		/// </summary>
		private Dictionary<string, Bubble> bubbles = new Dictionary<string, Bubble>();
		/// <summary>
		/// Kept out of bubbles so Clear leaves them alone; each entry removes itself when its
		/// iTween timer completes.
		/// </summary>
		private Dictionary<string, Bubble> clearInactiveBubbles = new Dictionary<string, Bubble>();
		
		/// <summary>
		/// Template lookup keyed by an obstacle's modelRequired value, or "locked" for locked
		/// obstacles.
		/// </summary>
		private Dictionary<string, GameObject> clearBubbleModels = new Dictionary<string, GameObject>();
		private Dictionary<string, GameObject> clearMissionModels = new Dictionary<string, GameObject>();

		[SerializeField]
		private UnityEngine.Transform	islandRewardPanel;

        public event IslandGuiEvent OnShowReward;
        public event IslandGuiEvent OnCollectReward;
		public event IslandGuiEvent OnAttention;
		public event IslandGuiEvent OnExit;
        public event IslandGuiEvent OnBuildIcon;
		public event IslandGuiEvent OnRebuildIcon;
		public event IslandGuiEvent OnRebuildSKUIcon;
		public event IslandGuiEvent OnClearIcon;
		public event IslandGuiEvent OnCollectYield;
		public event IslandGuiEvent OnAcceptClearDone;
		public event IslandGuiEvent OnBuyIsland;
		public event System.Action<bool> LockInput;

		[SerializeField]
		private BuyIslandPanel buyIslandPanel;

		[SerializeField]
		private UIWidget mainWidget;

		[SerializeField]
		private SKUAwardItem rewardMicroBuildWindow;

		[SerializeField]
		private GameObject exitBubble;
		/// <summary>
		/// When true, every click handler returns at once, so taps are ignored while bubbles stay
		/// visible.
		/// </summary>
		public bool islandPanelLocked = false;

		private string currentRewardMissionId;
		private string currentRewardId;
		private RewardData currentRewardData;

		/// <summary>
		/// Gates the whole obstacle pass in Update; when false, no small clear or accept-clear
		/// bubbles are created or moved.
		/// </summary>
		public bool showClearMissions { get; set; }

		/// <summary>
		/// Set when the blueprint reward window opens and cleared by
		/// HandleMicrobuildAwardAnimComplete; while set, no further reward window opens and exit
		/// bubbles are hidden.
		/// </summary>
		private bool isShowingmicroBuildAward = false;

		private MicrobuildData currentMicroBuildData;

		private Vector3 blueprintAnimOutPos;
		private Vector3 microbuildAnimOutPos;

		private GameObject clearBubbleBunny;
		private GameObject clearBubbleDigger;
		private GameObject clearBubbleMech;
		private GameObject clearBubbleSmall;
		private GameObject buildBubble;
		private GameObject attentionBubble;
		private GameObject rewardBubble;
		private GameObject happyBubble;
		private GameObject buildHereBubble;
		private GameObject repairBubble;

		/// <summary>
		/// Persists across frames so the obstacle pass resumes where the last frame stopped.
		/// Example with 5 obstacles and a cap of 2: frame one visits indices 0,1, frame two 2,3,
		/// frame three 4,0. With this cap and fewer obstacles, every obstacle is visited each
		/// frame.
		/// </summary>
		private int curObsId;
		private int numObsUpdatesPrFrame = 30000;

		/// <summary>
		/// Finds templates by exact name among child widgets; First throws if a name is missing.
		/// The no-argument GetComponentsInChildren skips inactive objects, so the templates must be
		/// active at this point; MakeCopy hides each one after its first clone.
		/// </summary>
		public void Awake(){
			this.buyIslandPanel.Close(); // Make sure this is hidden

			this.mainWidget = GetComponent<UIWidget>();
            // Static field, so every Bubble instance shares this one widget.
            Bubble.mainWidget = this.mainWidget;


			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();

			this.buyIslandPanel.BuyIslandClicked+= BuyIslandPanel_BuyIslandClicked;
			this.buyIslandPanel.CloseClicked += BuyIslandPanel_CloseClicked;

			this.rewardBubble = widgets.Where(g => g.name == "RewardBubble").First().gameObject;

			this.buildHereBubble = widgets.Where(g => g.name == "BuildHereBubble").First().gameObject;

			this.repairBubble = widgets.Where(g => g.name == "RepairBubble").First().gameObject;

			// Used by ShowObstacleInactive when the obstacle data is locked.
			this.clearBubbleModels.Add("locked",widgets.Where(g => g.name == "ClearBubbleLocked").First().gameObject);

			this.clearBubbleBunny = widgets.Where(g => g.name == "ClearBubbleBunny").First().gameObject;
			// These keys must equal ObstacleData.modelRequired values for the inactive bubble
			// lookup to find a template; the small clear template is not in this map.
			this.clearBubbleModels.Add("31021_Bunny",clearBubbleBunny);

			this.clearBubbleDigger = widgets.Where(g => g.name == "ClearBubbleDigger").First().gameObject;
			this.clearBubbleModels.Add("31014_PowerDigger",clearBubbleDigger);

			this.clearBubbleMech = widgets.Where(g => g.name == "ClearBubbleMech").First().gameObject;
			this.clearBubbleModels.Add("31008_Mech",clearBubbleMech); 		

			this.clearBubbleSmall = widgets.Where(g => g.name == "ClearBubbleSmall").First().gameObject;

			this.buildBubble = widgets.Where(g => g.name == "BuildBubble").First().gameObject;

			this.attentionBubble = widgets.Where(g => g.name == "AttentionBubble").First().gameObject;
			
			this.happyBubble = widgets.Where(g => g.name == "HappyBubble").First().gameObject;

			// Used by CreateClearBubble for CLEAR goals; with only these three keys, any other
			// modelRequired makes the dictionary indexer throw.
			this.clearMissionModels.Add("31021_Bunny",widgets.Where(g => g.name == "ClearBubbleMissionBunny").First().gameObject);

			this.clearMissionModels.Add("31014_PowerDigger",widgets.Where(g => g.name == "ClearBubbleMissionDigger").First().gameObject);

			this.clearMissionModels.Add("31008_Mech",widgets.Where(g => g.name == "ClearBubbleMissionMech").First().gameObject); 
		}

		/// <summary>
		/// Only sets the flag; unlike OnLockInput it raises no LockInput event.
		/// </summary>
		public void LockIslandPanelInput(bool doLock)
		{
			this.islandPanelLocked = doLock;
		}
		
		/// <summary>
		/// Raises LockInput only when someone is subscribed; the default argument means a bare call
		/// locks.
		/// </summary>
		private void OnLockInput(bool shouldLock = true)
		{
			if(LockInput != null)
			{
				this.LockInput(shouldLock);
			}	
		}

		/// <summary>
		/// Destroys every tracked bubble and starts an empty dictionary; inactive clear bubbles are
		/// not touched, and Update recreates whatever the data still needs on the next frame.
		/// </summary>
		public void Clear()
		{
			foreach(KeyValuePair<string, Bubble> kvp in bubbles)
			{
				// Unity's overloaded null check is also true for an already destroyed object, so
				// those are skipped.
				if(kvp.Value.gameObject != null)
					GameObject.Destroy(kvp.Value.gameObject);
			}

			this.bubbles = new Dictionary<string, Bubble>();
		}
		
		/// <summary>
		/// Dictionary.Remove returns false for an absent key, so calling this with an id that has
		/// no bubble does nothing.
		/// </summary>
		private void ClearBubble(string id)
		{
			if(bubbles.ContainsKey(id))
			{
				if(bubbles[id].gameObject != null)
					GameObject.Destroy(bubbles[id].gameObject);
			}
			bubbles.Remove(id);
		}
		
		/// <summary>
		/// ToDictionary throws on duplicate slot ids, so each BuildslotData id must be unique.
		/// </summary>
		public void UpdateBuildSlots(BuildSlot[] buildslots, BuildslotData[] buildslotsData)
		{
			this.buildslots = buildslots;
			this.buildslotsData = buildslotsData.ToDictionary(b => b.id, b => b);
		}

		/// <summary>
		/// Only flags the tracked bubbles; inactive clear bubbles are not included.
		/// </summary>
		public void ForceBubbleUpdate()
		{
			foreach(KeyValuePair<string, Bubble> kvp in bubbles)
			{
				kvp.Value.forceUpdatePosition = true;
			}
		}
		
		/// <summary>
		/// Returns null when no slot matches; the Update callers use the result without a check, so
		/// each slot id they pass must exist here.
		/// </summary>
		public BuildSlot GetBuildSlot(string id)
		{
			for(int i = 0; i < this.buildslots.Length; i++)
			{
				if(buildslots[i].id == id)
					return buildslots[i];
			}
			return null;
		}
		
		public BuildslotData GetBuildSlotData(string id)
		{
			if(buildslotsData.ContainsKey(id))
				return buildslotsData[id];
			return null;
		}
		
		/// <summary>
		/// Copies the lists into arrays, so later changes to the caller's lists are not seen until
		/// this is called again.
		/// </summary>
		public void UpdateObstacles(List<Obstacle> obstacles, List<ObstacleData> obstacleData)
		{
			this.obstacles = obstacles.ToArray();
			UpdateobstacleData(obstacleData);
		}

		public void UpdateobstacleData(List<ObstacleData> obstacleData)
		{
			this.obstacleData = obstacleData.ToArray();
		}

		private Obstacle GetObstacle(string id)
		{
			for(int i = 0; i < obstacles.Length; i++)
			{
				if(obstacles[i] != null && obstacles[i].id == id)
					return obstacles[i];
			}
			return null;
		}
		
		/// <summary>
		/// Logs a warning and returns null when nothing matches; Update and the CLEAR goal branch
		/// check for null.
		/// </summary>
		private ObstacleData GetObstacleData(string id)
		{
			for(int i = 0; i < obstacleData.Length; i++)
			{
				if(obstacleData[i].id == id)
					return obstacleData[i];
			}
		
			Debug.LogWarning("No obstacle with id: " + id);
			return null;
		}

		public void UpdateExits(List<IslandExit> exits, List<ExitData> exitData)
		{
			this.exits = exits;
			this.exitData = exitData;
		}

		public void UpdateExitData(List<ExitData> exitData)
		{
			this.exitData = exitData;
		}

		private IslandExit GetExit(string id)
		{
			IEnumerable<IslandExit> islandExits = exits.Where(b => b.id == id);
			if(islandExits.Count() == 0)
			{
				Debug.LogWarning("No exit with id: '" + id + " in " + string.Join(",",exits.Select(b => b.id).ToArray()) );
			}

			return islandExits.First();
		}

		/// <summary>
		/// Returns null for an unknown id and the first match if ids repeat.
		/// </summary>
		private ExitData GetExitData(string id)
		{
			List<ExitData>islandExits = exitData.Where(b => b.id == id).ToList();
			if(islandExits  == null || islandExits.Count == 0)
			{
				return null;
			}
			return islandExits.First();
		}

		public void UpdateCurrentMicroBuildData(MicrobuildData microBuildData)
		{
			this.currentMicroBuildData = microBuildData;
		}

		/// <summary>
		/// The loop below reads the parameter, which hides the filtered field, so inactive but
		/// incomplete missions also go into slotMissions; Update's build-on branch skips them
		/// through its isActive check.
		/// </summary>
		public void UpdateMissions(List<MissionData> missions)
		{
			//Only active missions
			this.missions = missions.Where(m => m.isActive).ToList();
			
			//Sort by slotMissions
			slotMissions = new Dictionary<string,List<MissionData>>();
			int numMission = missions.Count;
			for(int i = 0; i < numMission; i++)
			{
				MissionData mission = missions[i];
				if(mission.isCompleted)
					continue;
				
				// Takes the first goal whose slotId is not empty, not necessarily goal 0. Example:
				// goals [CLEAR with "", BUILD with "s1"] give slotId "s1".
				bool firstGoalIsBuildMission = false;
				string slotId = string.Empty;
				
				foreach(GoalData goal in mission.goals)
				{
					if(goal.slotId != string.Empty){
						firstGoalIsBuildMission = true;
						slotId = goal.slotId;
						break;
					}
				}
				
				if(firstGoalIsBuildMission)
				{
					if(!slotMissions.ContainsKey(slotId))
						slotMissions.Add(slotId,new List<MissionData>());

					// Because non-dynamic missions are inserted at the front, they end up in
					// reverse order: missions A, B (non-dynamic) and D (dynamic) on one slot give
					// [B, A, D].
					if(mission.isDynamic) // Add dynamic to the end (after clear missions)
					{
						slotMissions[slotId].Add(mission);
					}
					else // Add none dynamic to the beginning
					{
						slotMissions[slotId].Insert(0, mission);
					}

				}
			}
		}
		
		/// <summary>
		/// Shows a short-lived bubble over an obstacle that cannot be cleared yet, using the
		/// "locked" template or the one for its required model. Nothing happens if the obstacle is
		/// unknown or already has a model. Any small clear bubble and any earlier inactive bubble
		/// for the obstacle are removed first, so at most one shows.
		/// </summary>
		public void ShowObstacleInactive(string obstacleId, ObstacleData data)
		{
			Obstacle obs = GetObstacle(obstacleId);
			if(obs == null || obs.HasModel())
				return;
			
			//Destroy existing bubbles
			ClearBubble("c_" + obstacleId);
			if(clearInactiveBubbles.ContainsKey(obstacleId))
			{
				this.OnClearInactiveBubbleComplete(obstacleId); // immidiate awfull!
			}
			
			GameObject go = this.CreateClearBubbleInactive(data.isLocked ? "locked" : data.modelRequired);
			go.name += obstacleId;
			// Only the start position; Update moves it every frame while it lives.
			go.transform.localPosition = this.GetScreenPoint(obs.transform.position);
			Bubble bubble = go.AddComponent<Bubble>();
			clearInactiveBubbles.Add(obstacleId,bubble);
			
			iTween.PunchScale(go, iTween.Hash("amount", new Vector3(2,2,0), "time", .5));
			// A zero-distance MoveBy serves as a 2 second timer; iTween then calls
			// OnClearInactiveBubbleComplete by name on this object with the obstacle id.
			iTween.MoveBy(go, iTween.Hash("amount", new Vector3(0,0,0), "time", 2, 
				                              "oncompletetarget", gameObject, "oncomplete", "OnClearInactiveBubbleComplete", "oncompleteparams", obstacleId));
		}
		
		/// <summary>
		/// Public so iTween can call it by name. The indexer throws if the id was already removed.
		/// </summary>
		public void OnClearInactiveBubbleComplete(string id)
		{
			if(clearInactiveBubbles[id].gameObject != null)
				GameObject.Destroy(clearInactiveBubbles[id].gameObject);
			clearInactiveBubbles.Remove(id);
		}
		
		/// <summary>
		/// Skipped until the application has started and while the panel is inactive.
		/// </summary>
		private void Update()
		{
			if(!ApplicationFacade.isStarted || !gameObject.activeSelf)
				return;

			// Inactive clear bubbles are not in bubbles, so they are placed here; entries whose
			// obstacle has gone are skipped.
			foreach(KeyValuePair<string, Bubble> kvp in clearInactiveBubbles)
			{
				Obstacle obs = GetObstacle(kvp.Key);
				if(obs == null)
					continue;

				kvp.Value.transform.localPosition = this.GetScreenPoint(obs.transform.position);
				PositionBubble(kvp.Value, GetObstacle(kvp.Key).transform.position);
			}

			// While any completed mission still has an unawarded decoration reward, no blueprint
			// reward window opens.
			bool hasUnawardedDecorations = missions.Count(m => m.isCompleted && m.rewards.Count(r => r.type == RewardEnum.REWARDTYPE.DECORATION && !r.hasBeenAwarded) > 0) > 0;

			int numBubblePosUpdates = 0;

			int numMission = missions.Count;
			for(int i = 0; i < numMission; i++)
			{
				MissionData mission = missions[i];
				
				// Reward pass for completed missions. The break leaves only this mission's reward
				// loop, but isShowingmicroBuildAward then blocks the rest, so at most one window
				// opens per frame. ISLAND rewards are only marked awarded, and other types are
				// left as they are.
				if(mission.isCompleted)
				{
					int numRewards = mission.rewards.Length;
					for(int j = 0; j < numRewards; j++)
					{
						RewardData reward = mission.rewards[j];
						numBubblePosUpdates++;
						
						if(!reward.hasBeenAwarded && !hasUnawardedDecorations && !isShowingmicroBuildAward && !buyIslandPanel.gameObject.activeSelf)
						{
							if(reward.type == RewardEnum.REWARDTYPE.BLUEPRINT)
							{
								// Marked before the window shows so the next frame does not open
								// it again.
								reward.hasBeenAwarded = true;
								OnLockInput(true);
								isShowingmicroBuildAward = true;
								currentRewardMissionId = mission.id;
								currentRewardData = reward;
								SoundManager.instance.PlaySound(SoundNames.FX_REWARD_WINDOW);
								this.rewardMicroBuildWindow.Reset();
								if(OnShowReward != null)
									OnShowReward.Invoke(mission.id);
								// Subscribed per award and removed in the completion handler, so
								// the handler runs once for each window.
								rewardMicroBuildWindow.OnAnimationDone += HandleMicrobuildAwardAnimComplete;
								rewardMicroBuildWindow.Show(modelgamedata[reward.modelId[0]], 0);

								break;
							}
							else if (!isShowingmicroBuildAward && !reward.hasBeenAwarded && reward.type == RewardEnum.REWARDTYPE.ISLAND)
							{
								reward.hasBeenAwarded = true;
							}
						}

					}				
				}
				else if(!mission.isDynamic)
				{
					int numGoals = mission.goals.Length;
					for(int k = 0; k < numGoals; k++)
					{
						GoalData goal = mission.goals[k];
						numBubblePosUpdates++;
						
						if(goal.type == GoalEnum.GOALTYPE.CLEAR)
						{
							Obstacle obs = GetObstacle(goal.obstacleId);
							ObstacleData data = GetObstacleData(goal.obstacleId);
							
							// data comes from GetObstacleData, which can return null; such an
							// obstacle gets no clear bubble.
							if(obs != null && data != null && !data.isLocked && data.playerCanClear && !obs.HasModel())
							{
								// Created once, then moved every frame; with a target object set,
								// the no-argument PositionBubble follows the obstacle.
								if (!bubbles.ContainsKey("c_"+goal.obstacleId))
								{
									GameObject go = CreateClearBubble(data.modelRequired);
									go.name = go.name + "_c_"+goal.obstacleId;
									Bubble bubble = go.AddComponent<Bubble>();
									bubble.targetGameObject = obs.gameObject;
									bubble.bubbleOffset = Vector3.zero;
									
									bubbles.Add("c_"+goal.obstacleId, bubble);
									
									BuildButton buildbutton = go.GetComponent<BuildButton>();
									buildbutton.id = goal.obstacleId;
									
									buildbutton.OnRelease += HandleOnClearBubble; 
								}
								
								bubbles["c_"+goal.obstacleId].PositionBubble();
							}
						}
						// slotData is used without a null check, so every BUILD goal's slot id
						// must be in the data from UpdateBuildSlots.
						if(goal.type == GoalEnum.GOALTYPE.BUILD) // Build icon
						{
							BuildslotData slotData = GetBuildSlotData(goal.slotId);
							
							if(mission.isActive && !slotData.isLocked)
							{
								
								// Keyed by the bare slot id, so it shares an entry with the
								// build-slot pass below; whichever bubble is created first for the
								// slot holds the key.
								if (!bubbles.ContainsKey(goal.slotId))
								{
									GameObject go = CreateBuildHereBubble(goal.modelRequired);
									go.name += goal.slotId;
									Bubble bubble = go.AddComponent<Bubble>();									
									bubbles.Add(goal.slotId, bubble);
									
									BuildButton buildbutton = go.GetComponent<BuildButton>();
									buildbutton.id = goal.slotId;
									
									buildbutton.OnRelease += HandleOnBuildBubble; 
								}
								
								bubbles[goal.slotId].PositionBubble(GetBuildSlot(goal.slotId).GetInfoBubblePosition());
							}
						}
					}				
				}
				else
				{
					GoalData goal = mission.goals[0];
					if(goal.type == GoalEnum.GOALTYPE.REBUILD) // Rebuild icon
					{
						BuildslotData slotData = GetBuildSlotData(goal.slotId);
						
						if(mission.isActive && !slotData.isLocked)
						{
							GameObject go;
							string id =  "rebuildmission_" + goal.slotId;
							if(!bubbles.ContainsKey(id))
							{
								go = CreateRebuildHereBubble();
								go.name += id;
								Bubble bubble = go.AddComponent<Bubble>();									
								bubbles.Add(id, bubble);
								
								BuildButton buildbutton = go.GetComponent<BuildButton>();
								buildbutton.id = goal.slotId;
								
								buildbutton.OnRelease += HandleOnRebuildBubble; 
							}
							
							bubbles[id].PositionBubble(GetBuildSlot(goal.slotId).GetInfoBubblePosition());
						}
					}
					if(goal.type == GoalEnum.GOALTYPE.REBUILD_SKU) // Rebuild icon
					{
						BuildslotData slotData = GetBuildSlotData(goal.slotId);
						
						if(mission.isActive && !slotData.isLocked)
						{
							GameObject go;
							// This prefix must match the one HandleOnRebuildSKUBubble clears, or
							// the tapped bubble would stay.
							string id =  "rebuilSKUdmission_" + goal.slotId;
							if(!bubbles.ContainsKey(id))
							{
								go = CreateRebuildSKUHereBubble();
								go.name += id;
								Bubble bubble = go.AddComponent<Bubble>();									
								bubbles.Add(id, bubble);
								
								BuildButton buildbutton = go.GetComponent<BuildButton>();
								buildbutton.id = goal.slotId;
								
								buildbutton.OnRelease += HandleOnRebuildSKUBubble; 
							}
							
							bubbles[id].PositionBubble(GetBuildSlot(goal.slotId).GetInfoBubblePosition());
						}
					}
				}
			}
		
			numBubblePosUpdates = 0;
			// Obstacle pass; with zero obstacles Mathf.Min gives 0, so the modulo below never runs
			// with a zero divisor.
			int numObstacles = obstacles.Length;
			
			if(showClearMissions)
			{
				for(int i = 0; i < Mathf.Min(numObstacles, numObsUpdatesPrFrame); i++)
				{					
					Obstacle obstacle = obstacles[curObsId % numObstacles];
					ObstacleData data = GetObstacleData(obstacle.id);
					
					numBubblePosUpdates++;
					
					if(data == null)
					{
						Debug.LogWarning("obsdata not found!");
						curObsId++;
						continue;
					}
					
					// Someone cleared our tower let us ACCEPT clear!
					if(data.isReadyToBeCleared && !data.isCleared)
					{
						// Requires the obstacle's model to carry a Creature. When that creature
						// has a parent build slot, the accept bubble is keyed by the slot id, so
						// one slot gets one accept bubble.
						Creature creature = obstacle.model.GetComponent<Creature>();
						string ownerId = creature.ParentBuildSlot != null ? creature.ParentBuildSlot.id : obstacle.id;
						if(!bubbles.ContainsKey("ac_" + ownerId) && !bubbles.ContainsKey(ownerId))
						{
							GameObject go = CreateRewardBubble();
							go.name = go.name + "_" + obstacle.id;
							BuildButton buildButton = go.GetComponent<BuildButton>();
							buildButton.id = obstacle.id;
							buildButton.OnRelease += HandleAcceptClearDoneBubble;
							
							Bubble bubble = go.AddComponent<Bubble>();
							bubble.targetGameObject = obstacle.gameObject;
							// Offset by the model height so the bubble sits above the model.
							bubble.bubbleOffset = new Vector3(0,obstacle.GetModelHeight(),0);
							
							bubbles.Add("ac_" + ownerId,bubble);
						}
						bubbles["ac_" + ownerId].PositionBubble();
					} 
						// Only show when we are not clearing. )
					else if(obstacle && !data.isCleared && !obstacle.HasModel() && !clearInactiveBubbles.ContainsKey(obstacle.id)) {
						if(!bubbles.ContainsKey("c_" + obstacle.id))
						{
							GameObject go = CreateClearBubbleSmall();
							go.name = go.name + "_c_" + obstacle.id;
							Bubble bubble = go.AddComponent<Bubble>();
							bubble.targetGameObject = obstacle.gameObject;
							bubble.bubbleOffset = new Vector3(0,2,0);
							
							bubbles.Add("c_" + obstacle.id, bubble);
							
							BuildButton buildButton = go.GetComponent<BuildButton>();
							buildButton.id = obstacle.id;
							buildButton.OnRelease += HandleOnSmallClearBubble;
						}
						bubbles["c_" + obstacle.id].PositionBubble();
					}
					curObsId++;
				}
			}
			// Slot pass; slots without data or whose object is inactive are skipped.
			for(int i = 0, n = buildslots.Length; i < n; i++)
			{
				BuildSlot slot = buildslots[i];
				BuildslotData slotData = this.GetBuildSlotData(slot.id);
				if(slotData == null || slot.gameObject == null || !slot.gameObject.activeSelf)
					continue;

				// Broken slots get a repair bubble, which uses the same tap handler as attention
				// bubbles.
				if(slotData.isBroken) // Attention (Broken bubble)
				{
					if(!bubbles.ContainsKey(slot.id))
					{
						GameObject go = CreateRepairBubble(); 
						go.name = go.name + "_" + slot.id;
						Bubble bubble = go.AddComponent<Bubble>();
						bubbles.Add(slot.id, bubble);
						BuildButton buildButton = go.GetComponent<BuildButton>();
						buildButton.id = slotData.id;
						buildButton.OnRelease += HandleAttentionBubble;
					}
				
					bubbles[slot.id].PositionBubble(slot.GetInfoBubblePosition());
				}
				else if(slotData.isBuildOn) // Attention (Build on bubble)
				{
					// Looks only at the slot's first mission. For a MICROBUILDS goal, a happy
					// bubble shows when the current microbuild matches the goal and is connected
					// to this slot, otherwise an attention bubble. The two swap by destroying the
					// other kind, found by the name prefix that the Create* methods set.
					if(slotMissions.ContainsKey(slot.id))
					{
						MissionData mission = slotMissions[slot.id][0];
						Creature creature = slot.model.GetComponentInChildren<Creature>();
						bool isSmashing = creature == null ? false : creature.State == Creature.CreatureState.SMASHING;
	
						if(mission.isActive && !mission.isCompleted)
						{
							GoalData goal = mission.goals[0];
							if(goal.type == GoalEnum.GOALTYPE.MICROBUILDS)
							{
								if(currentMicroBuildData != null && currentMicroBuildData.modelGameData.id == goal.microbuildRequired && currentMicroBuildData.connectedBuildSlotIds.Contains(slot.id))
								{
									if(!bubbles.ContainsKey(slot.id) || bubbles[slot.id].name.Contains("AttentionBubble"))
									{
										ClearBubble(slot.id);
										GameObject go = CreateHappyBubble();
										go.name = go.name + "_" + slot.id;
										BuildButton buildButton = go.GetComponent<BuildButton>();	
										buildButton.id = slotData.id;								
										buildButton.OnRelease += HandleAttentionBubble;
										Bubble bubble = go.AddComponent<Bubble>();
										bubbles.Add(slot.id, bubble);
									}
								}
								else
								{
									if(!bubbles.ContainsKey(slot.id) || bubbles[slot.id].name.Contains("HappyBubble"))
									{
										ClearBubble(slot.id);
										GameObject go = CreateAttentionBubble();
										go.name = go.name + "_" + slot.id;
										BuildButton buildButton = go.GetComponent<BuildButton>();	
										buildButton.id = slotData.id;								
										buildButton.OnRelease += HandleAttentionBubble;
										Bubble bubble = go.AddComponent<Bubble>();
										bubbles.Add(slot.id, bubble);
									}
								}
								
								bubbles[slot.id].PositionBubble(slot.GetInfoBubblePosition());
								
								// Hidden while the slot's creature is smashing or an accept-clear
								// bubble exists for the slot.
								bool show = !isSmashing && !bubbles.ContainsKey("ac_" + slot.id);
								if( show != bubbles[slot.id].gameObject.activeSelf )
									bubbles[slot.id].gameObject.SetActive(show);
							}
							// Any active, incomplete first mission ends this slot's handling here,
							// even when its goal is not MICROBUILDS, so no reward bubble shows for
							// it.
							continue;
						}
					}
					
					// Reward bubble
					if(slotData.hasReward) // Reward 
					{
						// Reached only for unbroken build-on slots that did not hit the continue
						// above; a tap raises OnCollectYield with the slot id.
						if(!bubbles.ContainsKey(slot.id))
						{
							GameObject go = CreateRewardBubble();
							go.name = go.name + "_" + slot.id;
							BuildButton buildButton = go.GetComponent<BuildButton>();	
							buildButton.id = slotData.id;								
							buildButton.OnRelease += HandleOnBrickYieldClick;
							Bubble bubble = go.AddComponent<Bubble>();
							bubbles.Add(slot.id, bubble);
						}
						bubbles[slot.id].PositionBubble(slot.GetInfoBubblePosition());
					}
				}
			}
			
			
			// Exit pass; exits without data are skipped.
			foreach(IslandExit exit in exits)
			{
				ExitData data = GetExitData(exit.id);

				if(data == null)
					continue;
				
				numBubblePosUpdates++;
				// Exit bubbles show only for unlocked exits and while neither the reward window
				// nor the buy panel is open; otherwise an existing one is hidden, not destroyed.
				if(!data.isLocked && !isShowingmicroBuildAward && !buyIslandPanel.gameObject.activeSelf)
				{

					ExitButton ebutton = null;
					
					if(!bubbles.ContainsKey(data.id))
					{
						
						GameObject go = CreateExitBubble();
						go.name = go.name + "_" + data.id;
						ebutton = go.GetComponent<ExitButton>();
						// The button carries the island id, not the exit id, so OnExit reports the
						// target island.
						ebutton.id = data.islandId;						
						ebutton.OnRelease += HandleExitBubble;
						ebutton.ShowBought(false, true);
						
						Bubble bubble = go.AddComponent<Bubble>();
						bubble.targetGameObject = exit.gameObject;
						bubble.bubbleOffset = new Vector3(0,2,0);
			
						bubbles.Add(data.id, bubble);


					}

					// Set only when the bubble was created this frame; otherwise it is fetched
					// from the stored bubble.
					if(ebutton == null)
					{
						ebutton =  bubbles[data.id].gameObject.GetComponent<ExitButton>();
					}

					// PositionBubble's result is used as the clickable flag passed to ShowBought.
					bool clickable = bubbles[data.id].PositionBubble();
					ebutton.ShowBought(data.isBought, clickable);


				}
				else
				{
					if (bubbles.ContainsKey(data.id))
					{
						bubbles[data.id].gameObject.SetActive(false);
					}
				}
			}
		}
		
		private void PositionBubble(Bubble bubble, Vector3 targetPos)
		{
			// Bubble adjusting
			bubble.PositionBubble(targetPos);
		}
		
		/// <summary>
		/// Each handler below ignores taps while islandPanelLocked is set, raises its event, then
		/// clears the bubble under the key it was created with.
		/// </summary>
		private void HandleOnBrickYieldClick(string id)
		{
			if(islandPanelLocked)
				return;
			
			if(OnCollectYield != null)
				OnCollectYield.Invoke(id);
			this.ClearBubble(id);
		}
		
		private void HandleOnClearMissionBrickYieldClick(string id)
		{
			if(islandPanelLocked)
				return;
			
			if(OnCollectReward != null)
				OnCollectReward.Invoke(id);
			this.ClearBubble(id);
		}
		
		/// <summary>
		/// Also reached from HandleOnSmallClearBubble; both clear bubble kinds share the "c_" key.
		/// </summary>
		private void HandleOnClearBubble(string id)
		{
			if(islandPanelLocked)
				return;
			
			if(OnClearIcon != null)
				OnClearIcon.Invoke(id);
			this.ClearBubble("c_" + id);
		}
		
		private void HandleAcceptClearDoneBubble(string id)
		{
			if(islandPanelLocked)
				return;
			
			// The bubble is stored under the owner id that Update gave it, taken before the
			// accept removes the clearing model.
			Creature creature = GetObstacle(id).model.GetComponent<Creature>();
			string ownerId = creature.ParentBuildSlot != null ? creature.ParentBuildSlot.id : id;
			if(OnAcceptClearDone != null)
				OnAcceptClearDone.Invoke(id);
			this.ClearBubble("ac_" + ownerId);
		}
		
		/// <summary>
		/// An unlocked obstacle the player can clear is treated like a clear bubble tap; otherwise
		/// the inactive bubble shows why it cannot be cleared yet.
		/// </summary>
		private void HandleOnSmallClearBubble(string id)
		{
			if(islandPanelLocked)
				return;
			
			ObstacleData obsData = GetObstacleData(id);
			if(!obsData.isLocked && obsData.playerCanClear)
				HandleOnClearBubble(id);
			else
				ShowObstacleInactive(id, obsData);
		}
		
		private void HandleOnBuildBubble(string id)
		{
			if(islandPanelLocked)
				return;
			
			if(OnBuildIcon != null)
				OnBuildIcon.Invoke(id);
			this.ClearBubble(id);
		}
		
		private void HandleOnRebuildBubble(string id)
		{
			if(islandPanelLocked)
				return;
			
			if(OnRebuildIcon != null)
				OnRebuildIcon.Invoke(id);
			this.ClearBubble("rebuildmission_" + id);
		}

		private void HandleOnRebuildSKUBubble(string id)
		{
			if(islandPanelLocked)
				return;
			
			if(OnRebuildSKUIcon != null)
				OnRebuildSKUIcon.Invoke(id);
			this.ClearBubble("rebuilSKUdmission_" + id);
		}
		
		/// <summary>
		/// Unlike the others it leaves the bubble in place.
		/// </summary>
		private void HandleExitBubble(string id)
		{
			if(islandPanelLocked)
				return;
			
			if(OnExit != null)
				OnExit.Invoke(id);
		}
		
		/// <summary>
		/// Shared by repair, attention and happy bubbles, all keyed by the bare slot id.
		/// </summary>
		private void HandleAttentionBubble(string id)
		{
			if(islandPanelLocked)
				return;
			
			if(OnAttention != null)
				OnAttention.Invoke(id);
			this.ClearBubble(id);
		}

		private GameObject CreateClearBubble(string id)
		{
			GameObject go = this.MakeCopy(clearMissionModels[id]);
			// The name is reset so Update can add its id suffix, and so the build-on branch can
			// tell bubble kinds apart by name.
			go.name = "ClearBubble";
			return go;
		}
		
		private GameObject CreateClearBubbleInactive(string id)
		{
			GameObject go = this.MakeCopy(clearBubbleModels[id]);
			go.name = "ClearBubbleInactive";
			return go;
		}
		
		private GameObject CreateClearBubbleSmall()
		{
			GameObject go = this.MakeCopy(clearBubbleSmall);
			go.name = "ClearBubbleSmall";
			return go;
		}
		
		/// <summary>
		/// The template must have a child sprite named BuildCategory, or First throws.
		/// </summary>
		private GameObject CreateRebuildHereBubble()
		{
			GameObject go = this.MakeCopy(buildHereBubble);
			UISprite category = go.GetComponentsInChildren<UISprite>().Where(s => s.name == "BuildCategory").First();
			category.spriteName = "GUI_icon_need_rebuild";
			go.name = "RebuildHereBubble";
			return go;
		}

		private GameObject CreateRebuildSKUHereBubble()
		{
			GameObject go = this.MakeCopy(buildHereBubble);
			UISprite category = go.GetComponentsInChildren<UISprite>().Where(s => s.name == "BuildCategory").First();
			category.spriteName = "GUI_icon_rebuild_sku";
			// Fixed size for this sprite on the shared template.
			category.width = 93;
			category.height = 62;
			go.name = "RebuildSKUHereBubble";
			return go;
		}

		
		/// <summary>
		/// Picks the category icon from the model VO for modelId; unknown models and other
		/// categories get an empty sprite name. SetModelVOs must have run before the first BUILD
		/// goal bubble.
		/// </summary>
		private GameObject CreateBuildHereBubble(string modelId)
		{
			GameObject go = this.MakeCopy(buildHereBubble);
			UISprite category = go.GetComponentsInChildren<UISprite>().Where(s => s.name == "BuildCategory").First();
			if(this.legomodelVO.ContainsKey(modelId))
			{
				switch(this.legomodelVO[modelId].modelGameData.category)
				{
				case ModelEnum.CATEGORY.BUILDING:
					category.spriteName = "GUI_icon_need_building";
					break;
				case ModelEnum.CATEGORY.VEHICLE:
					category.spriteName = "GUI_icon_need_vehicle";
					break;
				case ModelEnum.CATEGORY.CREATURE:
					category.spriteName = "GUI_icon_need_creature";
					break;
				default:
					category.spriteName = string.Empty;
					break;
				}
			}
			else
			{
				category.spriteName = string.Empty;
			}
			go.name = "BuildHereBubble";
			return go;
		}
		
		private GameObject CreateBuildBubble()
		{
			GameObject go = this.MakeCopy(buildBubble);
			go.name = "BuildBubble";
			return go;
		}
		
		private GameObject CreateRepairBubble()
		{
			GameObject go = this.MakeCopy(repairBubble);
			go.name = "RepairBubble";
			return go;
		}
		
		private GameObject CreateRewardBubble()
		{
			GameObject go = this.MakeCopy(rewardBubble);
			go.name = "RewardBubble";
			return go;
		}

		private GameObject CreateExitBubble()
		{
			GameObject go = this.MakeCopy(exitBubble);
			go.name = "ExitBubble";
			return go;
		}
		
		private GameObject CreateAttentionBubble()
		{
			GameObject go = this.MakeCopy(attentionBubble);
			go.name = "AttentionBubble";
			return go;
		}
		
		private GameObject CreateHappyBubble()
		{
			GameObject go = this.MakeCopy(happyBubble);
			go.name = "HappyBubble";
			return go;
		}
		
		private GameObject BuildHereBubble()
		{
			GameObject go = this.MakeCopy(buildHereBubble);
			go.name = "BuildHereBubble";
			return go;
		}
		
		/// <summary>
		/// Activates the template just long enough that the clone starts active, parents the clone
		/// under this panel through NGUITools.AddChild, then hides the template again.
		/// </summary>
		private GameObject MakeCopy(GameObject original)
		{
			original.SetActive(true);
			GameObject copy = NGUITools.AddChild(gameObject,original);
			copy.SetActive(true);
			original.SetActive(false);
			return copy;
		}
		
		/// <summary>
		/// Maps viewport coordinates (0..1) to panel-local coordinates centred on the widget.
		/// Example: width 1024, height 768, viewport (0.75, 0.5) gives (768 - 512, 384 - 384) =
		/// (256, 0). Returns zero when there is no main camera.
		/// </summary>
		private Vector2 GetScreenPoint(Vector3 worldPos)
		{
            if (Camera.main == null)
                return Vector2.zero;

			// The Vector3 result converts to Vector2 by dropping z.
			Vector2 pos = Camera.main.WorldToViewportPoint(worldPos);
			return new Vector2(this.mainWidget.width * pos.x - this.mainWidget.width/2, this.mainWidget.height * pos.y - this.mainWidget.height/2);
		}

		public void SetBluePrintAnimOutPos(Vector3 blueprintAnimOutPos, Vector3 microbuildAnimOutPos)
		{
			this.blueprintAnimOutPos = blueprintAnimOutPos;
			this.microbuildAnimOutPos = microbuildAnimOutPos;
		}
		
		public void SetBlueprints(Dictionary<string, ModelGameData> modelgamedata)
		{
			this.modelgamedata = modelgamedata;
		}
		
		public void SetModelVOs(Dictionary<string, LegoModelVO> modelVo)
		{
            this.legomodelVO = modelVo;
		}
		
		/// <summary>
		/// Raises LockInput(true); while the panel is active, Update opens no reward window and
		/// hides exit bubbles.
		/// </summary>
		public void ShowBuyIslandPanel(string islandId, bool canAfford = true, int cost = 0)
		{
			this.buyIslandPanel.Show(islandId,canAfford,cost);
			OnLockInput(true);
		}
		
		public void HideBuyIslandPanel()
		{
			OnLockInput(false);
			this.buyIslandPanel.Close();
		}
		
		/// <summary>
		/// Also hides the reward panel, which ShowBuyIslandPanel never opens.
		/// </summary>
		public void HideOpenPanels()
		{
			OnLockInput(false);
			this.buyIslandPanel.Close();
			this.islandRewardPanel.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Open if either the buy panel or the reward panel is showing.
		/// </summary>
		public bool IsOpen()
		{
			return buyIslandPanel.IsOpen() || this.islandRewardPanel.gameObject.activeSelf;
		}

		private void BuyIslandPanel_CloseClicked()
		{
			OnLockInput(false);
		}

		/// <summary>
		/// Unlocks before passing the island id on, so subscribers run with input already unlocked.
		/// </summary>
		private void BuyIslandPanel_BuyIslandClicked(string islandId)
		{
			OnLockInput(false);
			if(OnBuyIsland != null)
				OnBuyIsland.Invoke(islandId);
		}
		
		/// <summary>
		/// Ends the blueprint reward window: resets it, allows the next award, unlocks input,
		/// removes itself from the window's event, then reports the stored mission id through
		/// OnCollectReward.
		/// </summary>
		private void HandleMicrobuildAwardAnimComplete(object sender, EventArgs e)
		{
			this.rewardMicroBuildWindow.Reset();
			this.isShowingmicroBuildAward = false;
			OnLockInput(false);
			this.rewardMicroBuildWindow.OnAnimationDone -= HandleMicrobuildAwardAnimComplete;

			if(OnCollectReward != null)
				OnCollectReward.Invoke(currentRewardMissionId);
		}

		private void HandleOnAcceptClear(string id){

		}
	}
}
