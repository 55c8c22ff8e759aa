/*
 * Draws floating GUI bubbles over island build slots and obstacles that have open missions, and
 * reports taps on them through two public delegates. Callers load scene objects and their data
 * with the Update* methods and missions with UpdateMissions. Each frame Update looks up the
 * mission mapped to each slot or obstacle id, creates a bubble once per key and repositions it
 * every frame. All bubbles share one dictionary, and Clear destroys them.
 */
using UnityEngine;
using System.Collections.Generic;
using view.components.island;

using view.components.gui;
using model.vo.island;
using model.vo;
using model.vo.legomodel;
using System.Linq;

public class IngamePanel : MonoBehaviour
{
	public delegate void BuildSlotEvent(BuildslotData buildslotData);
	public delegate void ClearObstacleEvent(ObstacleData obstacleData);
	
	/// <summary>
	/// Each tap is raised with the data object found under the tapped bubble's id.
	/// </summary>
	public BuildSlotEvent OnBuildSlotClicked;
	public ClearObstacleEvent OnClearObstacleClicked;
	
	
	/// <summary>
	/// Prefab templates; each bubble is a fresh child instance made with NGUITools.AddChild.
	/// </summary>
	[SerializeField]
	GameObject clearBubbleBunny;
	[SerializeField]
	GameObject clearBubbleDigger;
	
	[SerializeField]
	GameObject clearBubbleMech;
	
	[SerializeField]
	GameObject clearBubbleSmall;
	
	[SerializeField]
	GameObject repairBubble;
	
	[SerializeField]
	GameObject attentionBubble;
	[SerializeField]
	GameObject happyBubble;
	[SerializeField]
	GameObject buildHereBubble;
	[SerializeField]
	GameObject rewardBubble;
	
	[SerializeField]
	GameObject exitBubble;
	
	/// <summary>
	/// Keyed by id. UpdateBuildslotBubbles indexes buildslotsData with every key of buildslots, so
	/// both lists must hold the same ids; the same holds for the obstacle pair.
	/// </summary>
	Dictionary<string, BuildSlot> buildslots;
	Dictionary<string, BuildslotData> buildslotsData;
	
	Dictionary<string, Obstacle> obstacles;
	Dictionary<string, ObstacleData> obstaclesData;
	
	List<IslandExit> exits;
	Dictionary<string, ExitData> exitData;

	Dictionary<string, GameObject> clearBubbleModels = new Dictionary<string, GameObject>();
	Dictionary<string, GameObject> clearMissionModels = new Dictionary<string, GameObject>();
	/// <summary>
	/// Build bubbles are keyed by slot id and clear bubbles by "c_" plus obstacle id, so a slot and
	/// an obstacle with the same id get separate bubbles.
	/// </summary>
	Dictionary<string, Bubble> bubbles = new Dictionary<string, Bubble>();
	Dictionary<string, Bubble> clearInactiveBubbles = new Dictionary<string, Bubble>();
	
	Dictionary<string, MissionData> slotMissions;
	Dictionary<string, MissionData> obstacleMissions;
	MicrobuildData currentMicroBuildData;
	Dictionary<string, LegoModelVO> legomodelVO;
	
	public void Clear()
	{
		foreach(var pair in bubbles)
		{
			if(pair.Value.gameObject != null)
				Destroy(pair.Value.gameObject);
		}
		
		// A new empty map means the next frame recreates a bubble for every slot or obstacle that
		// still has a matching mission.
		bubbles = new Dictionary<string, Bubble>();
	}
	
	public void SetLegomodelVOs(Dictionary<string, LegoModelVO> legomodelVO)
	{
		this.legomodelVO = legomodelVO;
	}
	
	public void UpdateBuildSlots(List<BuildSlot> buildslots, List<BuildslotData> buildslotsData)
	{
		// ToDictionary throws on a repeated id.
		this.buildslots = buildslots.ToDictionary( s => s.id, s => s);
		this.buildslotsData = buildslotsData.ToDictionary ( b => b.id, b => b);
	}
	
	public void UpdateObstacles(List<Obstacle> obstacles, List<ObstacleData> obstaclesData)
	{
		this.obstacles = obstacles.ToDictionary( o => o.id, o => o);
		this.obstaclesData = obstaclesData.ToDictionary ( b => b.id, b => b);
	}
	
	public void UpdateExits(List<IslandExit> exits, List<ExitData> exitData)
	{
		this.exits = exits;
		this.exitData = exitData.ToDictionary ( b => b.id, b => b);
	}
	
	/// <summary>
	/// Rebuilds both maps from scratch; this must run before the first frame with slots or
	/// obstacles set, since the per-frame pass reads these maps without a null check.
	/// </summary>
	public void UpdateMissions(List<MissionData> missions)
	{
		slotMissions = new Dictionary<string, MissionData>();
		obstacleMissions = new Dictionary<string, MissionData>();
		for(int i=0; i < missions.Count; i++)
		{
			MissionData m = missions[i];
			if(m.isCompleted)
			{
				//Skip completed missions
				continue;
			}
			foreach(GoalData goal in m.goals)
			{
				switch(goal.type)
				{
					case GoalEnum.GOALTYPE.BUILD:
					case GoalEnum.GOALTYPE.MICROBUILDS:
					case GoalEnum.GOALTYPE.REPAIR:
					case GoalEnum.GOALTYPE.REBUILD:
						// An earlier mission keeps the slot unless it is dynamic. With dynamic
						// mission A and then B both naming slot "s1", B replaces A; if A is not
						// dynamic, A stays.
						if(!slotMissions.ContainsKey(goal.slotId) || slotMissions[goal.slotId].isDynamic)
						{
							slotMissions[goal.slotId] = m;
						}
						
						break;
					case GoalEnum.GOALTYPE.CLEAR:
						// For clear goals the last mission in the list wins.
						obstacleMissions[goal.obstacleId] = m;
						break;
				}
			}
		}
	}
	
	public void UpdateCurrentMicroBuildData(MicrobuildData microBuildData)
	{
		currentMicroBuildData = microBuildData;
	}
	
	public void ForceBubbleUpdate()
	{
		foreach ( var pair in bubbles)
		{
			pair.Value.forceUpdatePosition = true;
		}
	}
	
	public void Update()
	{
		if(this.gameObject.activeSelf)
		{
			UpdateBubbles();
		}
	}
	
	public void UpdateBubbles()
	{
		UpdateBuildslotBubbles();
	}
	
	void UpdateBuildslotBubbles()
	{
		if(buildslots != null)
		{
			foreach(string id in buildslots.Keys)
			{
				BuildSlot buildslot = buildslots[id];
				BuildslotData buildslotData = buildslotsData[id];
				
				// Slots without an open mission get no new bubble, and bubbles made earlier are
				// not removed here.
				if(slotMissions.ContainsKey(id))
				{
					MissionData mission = slotMissions[id];
					DrawBuildslotMissionBubble(buildslot, buildslotData, mission);
				}
			}
		}
		
		if(obstacles != null)
		{
			foreach(string id in obstacles.Keys)
			{
				Obstacle obstacle = obstacles[id];
				ObstacleData obstacleData = obstaclesData[id];
				if(obstacleMissions.ContainsKey(id))
				{
					MissionData mission = obstacleMissions[id];
					DrawObstacleMissionBubble(obstacle, obstacleData, mission);
				}
			}
		}
	}
	
	/// <summary>
	/// Only BUILD goals draw a bubble here, although MICROBUILDS, REPAIR and REBUILD goals also map
	/// a slot to a mission. If the mission turns inactive or the slot locks, the bubble is kept but
	/// no longer repositioned.
	/// </summary>
	void DrawBuildslotMissionBubble(BuildSlot buildslot, BuildslotData buildslotData, MissionData mission)
	{
		foreach(GoalData goal in mission.goals)
		{
			if(goal.type == GoalEnum.GOALTYPE.BUILD)
			{
				if(mission.isActive && !buildslotData.isLocked)
				{
					if(!bubbles.ContainsKey(goal.slotId))
					{
						GameObject bubble = CreateBuildHereBubble(goal.modelRequired);
						// The name becomes "BuildHereBubble" followed by the slot id, for example
						// "BuildHereBubbles1".
						bubble.name+=goal.slotId;
						Bubble b = bubble.AddComponent<Bubble>();
						b.targetGameObject = buildslot.GetInfoBubbleTarget(false);
						b.bubbleOffset = buildslot.GetInfoBubbleOffset(false);
						bubbles.Add(goal.slotId, b);
						
						BuildButton buildButton = bubble.GetComponent<BuildButton>();
						buildButton.id = goal.slotId;
						buildButton.OnRelease+=HandleOnBuildBubble;
						
						
					}
					
					
					bubbles[goal.slotId].PositionBubble();
				}
				
				
			}
		}
	}

	void DrawObstacleMissionBubble(Obstacle obstacle, ObstacleData obstacleData, MissionData mission)
	{
			foreach(GoalData goal in mission.goals)
		{
			// A bubble appears only while the obstacle is unlocked, clearable by the player and
			// has no model on it.
			if(goal.type == GoalEnum.GOALTYPE.CLEAR && obstacle != null && !obstacleData.isLocked && obstacleData.playerCanClear && !obstacle.HasModel())
			{
			
				if(!bubbles.ContainsKey("c_" + goal.obstacleId))
				{
					GameObject bubble = CreateClearBubble(obstacleData.modelRequired);
					
					bubble.name = bubble.name + "_c_" + goal.obstacleId;
					Bubble b = bubble.AddComponent<Bubble>();
					b.targetGameObject = obstacle.gameObject;
					// Zero offset anchors the bubble on the obstacle's own position.
					b.bubbleOffset = Vector3.zero;
					bubbles.Add("c_" + goal.obstacleId, b);
					
					BuildButton buildButton = bubble.GetComponent<BuildButton>();
					buildButton.id = goal.obstacleId;
					buildButton.OnRelease+=HandleOnClearBubble;
				}
				
				
				bubbles["c_" + goal.obstacleId].PositionBubble();
			}
		}
	}
	
	GameObject CreateBuildHereBubble(string modelId)
	{
		GameObject buildButtonBase = NGUITools.AddChild(this.gameObject, buildHereBubble);
		
		// First throws if the prefab has no child sprite named "BuildCategory".
		UISprite modelCategory = buildButtonBase.GetComponentsInChildren<UISprite>().Where(s => s.name == "BuildCategory").First();
		
		// A model id missing from the map, or a category other than building, vehicle or creature,
		// leaves the icon sprite empty.
		if(legomodelVO.ContainsKey(modelId))
		{
			switch(legomodelVO[modelId].modelGameData.category)
			{
				case ModelEnum.CATEGORY.BUILDING:
					modelCategory.spriteName = "GUI_icon_need_building";
					break;
				case ModelEnum.CATEGORY.VEHICLE:
					modelCategory.spriteName = "GUI_icon_need_vehicle";
					break;
				case ModelEnum.CATEGORY.CREATURE:
					modelCategory.spriteName = "GUI_icon_need_creature";
					break;
				default:
					modelCategory.spriteName = string.Empty;
					break;
			}
		}
		else
		{
			modelCategory.spriteName = string.Empty;
		}
		buildButtonBase.name = "BuildHereBubble";
		
		return buildButtonBase;
	}
	
	GameObject CreateRebuildHereBubble()
	{
		GameObject buildButtonBase = NGUITools.AddChild(this.gameObject, buildHereBubble);
		
		UISprite modelCategory = buildButtonBase.GetComponentsInChildren<UISprite>().Where(s => s.name == "BuildCategory").First();
		
		modelCategory.spriteName = "GUI_icon_need_building";
		
		buildButtonBase.name = "BuildHereBubble";
		
		return buildButtonBase;
	}
	
	GameObject CreateClearBubble(string clearedByModelId)
	{
		GameObject modeOfClearing;
		
		switch(clearedByModelId)
		{
		// The default label shares the bunny case, so any other model id gets the bunny prefab.
		default:
		case "31021_Bunny":
			modeOfClearing = clearBubbleBunny;
			break;
		case "31014_PowerDigger":
			modeOfClearing = clearBubbleDigger;
			break;
		case "31008_Mech":
			modeOfClearing = clearBubbleMech;
			break;
		}
		
		GameObject clearUptaken = NGUITools.AddChild(this.gameObject, modeOfClearing);
		
		clearUptaken.name = "ClearBubble";
		
		return clearUptaken;
	}
	
	void HandleOnBuildBubble(string id)
	{
		// Taps on ids with no slot data, or with no subscriber, are dropped.
		if(buildslotsData.ContainsKey(id) && OnBuildSlotClicked != null)
		{
			OnBuildSlotClicked(buildslotsData[id]);
		}
	}
	
	void HandleOnRebuildBubble(string id)
	{
		
	}
	
	void HandleOnClearBubble(string id)
	{
		if(OnClearObstacleClicked != null)
		{
			// Unlike the build handler, this indexes without a key check, so the obstacle id must
			// be present in obstaclesData.
			OnClearObstacleClicked(obstaclesData[id]);
		}
	}
}
