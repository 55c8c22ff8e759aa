/*
 * Plain state holders for a world, built only from settable properties and empty constructors.
 * WorldState lists IslandState entries, and each island nests lists of mission, build slot,
 * obstacle, decoration, exit and microbuild states. Each MissionState in turn nests reward and
 * goal states. Objects point at one another through string ids such as connectedBuildSlotIds or
 * rewardTargetObstacle rather than direct references.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace model.vo.state
{
	public class BuildslotState
	{
		public BuildslotState () {}
		public string id { get; set; }
		public int brokenModules {get; set;}
		public string modelId {get; set;}
		public bool isLocked {get; set;}
		public bool wasLocked  {get; set;}
		/// <summary>
		/// DateTime is a struct, so this reads DateTime.MinValue until it is assigned.
		/// </summary>
		public DateTime lastYieldReset {get; set;}
	}
	
	public class DecorationState
	{
		public DecorationState () {}
		public string id { get; set; }
		public bool isLocked {get; set;}
	}
	
	public class ExitState
	{
		public ExitState () {}
		public string id { get; set; }
		public bool isLocked {get; set;}
		public bool isBought {get; set;}
	}

	public class GoalState
	{
		public GoalState () {}
		
		public GoalEnum.GOALTYPE type {get; set;}
		
		public string slotId {get; set;}
		public string celebrationId {get; set;}
		public string modelRequired {get; set;}
		public string microbuildRequired {get; set;}
		public string obstacleId {get; set;}
		public string rebuild {get; set;}
		public string rebuildSKU {get; set;}
	}

	public class IslandState
	{
		public IslandState () {}
		
		public string id { get; set; }
		public bool isLocked {get; set;}
		public bool isBought {get; set;}
		public DateTime lastVisit {get; set;}
		public int numVisits {get; set;}
		/// <summary>
		/// The constructor creates none of these lists, so each one stays null until it is
		/// assigned.
		/// </summary>
		public List<MissionState> missionStates {get; set;}
		public List<BuildslotState> buildSlotStates {get; set;}
		public List<ObstacleState> obstacleStates {get; set;}
		public List<DecorationState> decorationStates {get; set;}
		public List<ExitState> exitStates {get; set;}
		public List<MicrobuildState> microBuildStates {get; set;}
	}

	public class MicrobuildState
	{
		public MicrobuildState () {}
		
		public string id { get; set; }
		public List<string> connectedBuildSlotIds { get; set; }
		public string  modelId { get; set; }
		public Vector3 position { get; set; }
		/// <summary>
		/// A default Quaternion is all zeros rather than the identity rotation, so an unset
		/// rotation is not an identity orientation.
		/// </summary>
		public Quaternion rotation { get; set; }
	}

	public class MissionState
	{
		public MissionState () {}
		
		public string id { get; set; }
		public bool isCompleted {get;set;}
		public bool isDynamic {get; set;}
		public List<RewardState> rewardStates {get; set;}
		public List<GoalState> goalStates {get; set;}
	}
	
	public class ObstacleState
	{
		public ObstacleState () {}
		
		public string id { get; set; }
		public bool isLocked {get; set;}
		public bool isCleared {get; set;}
		public string modelRequired {get; set;}
		public bool isDynamic {get; set;}
		public string modelId { get; set; }
		public Vector3 position { get; set; }
	}

	public class RewardState
	{
		public RewardState () {}
			
		public bool hasBeenAwarded { get; set; }
		public int brickAmount {get; set;}
		/// <summary>
		/// An array, so one reward can list several model ids.
		/// </summary>
		public string[] modelId { get; set; }
		public string rewardTargetBuildSlot {get; set;}
		public string rewardTargetObstacle {get; set;}
		public string skuId {get; set;}
		public RewardEnum.REWARDTYPE type {get; set;}
	}

	public class WorldState
	{
		public WorldState () {}
		
		/// <summary>
		/// Stored as a string rather than as a reference into islandStates.
		/// </summary>
		public string currentIsland {get; set;}
		public List<IslandState> islandStates {get; set;}
	}
}
