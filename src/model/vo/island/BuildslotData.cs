/*
 * Holds one build slot's XML definition together with its runtime state: allowed model categories,
 * the placed model, lock flags, broken modules, yield timing and route progress. GetState and
 * SetState copy this to and from BuildslotState for saving. SetState rebuilds the yield timer only
 * when modelGameData is already set, so a model should be assigned before state is restored.
 * ResetYield starts a new countdown, and hasReward combines category, broken state and timer to
 * decide whether a reward is ready.
 */
using UnityEngine;
using System;
using System.Xml.Linq;
using model.vo.legomodel;
using model.vo.state;

namespace model.vo.island
{
	public class BuildslotData 
	{
		private XElement data;
		private string[] _modelsAllowed;
		private ModelGameData mgd;
		private bool _isLocked;
		public bool wasLocked = true;
		
		public BuildslotData(XElement data) {
			this.data = data;
			isLocked = true;
			currentModelPosition  = Vector3.zero;
			currentModelTargetPosition = Vector3.zero;
			currentModelRoute 	  = string.Empty;			
			// Both lists are read once here, and modelsAllowed has no setter, so later XML changes
			// are not seen.
			_modelsAllowed = data.AttributeValueOrDefault("models-allowed").AsStringArray();
			activityIds = data.AttributeValueOrDefault("activities").AsStringArray();
		}

		// Create a state to be serialized or restore a previous state
		//---------------------------------------------------------------
		public BuildslotState GetState ()
		{
			// An empty slot is saved with an empty modelId.
			return new BuildslotState () { 
				id = id,
				brokenModules = brokenModules,
				modelId = isBuildOn ? modelGameData.id : String.Empty,
				isLocked = isLocked,
				wasLocked = wasLocked,
				lastYieldReset = lastYieldReset
			};
		}
		
		public void SetState (BuildslotState state)
		{
			brokenModules = state.brokenModules;
			isLocked = state.isLocked;
			wasLocked = state.wasLocked;
			lastYieldReset = state.lastYieldReset;

			// Without a model, nextYieldTime keeps its old value; if it was never set it is
			// DateTime.MinValue, which timeTillYield reads as zero.
			if (modelGameData != null)
			{
				if (!modelGameData.canYield)
				{
					// A model that cannot yield never reaches zero time left, so its reward never
					// comes from the timer.
					nextYieldTime = DateTime.MaxValue;
				}
				else
				{
					// For example, a lastYieldReset of 10:00:00 with a yieldTime of 3600 gives
					// 11:00:00, so the countdown carries across save and load.
					nextYieldTime = lastYieldReset.AddSeconds(modelGameData.yieldTime);
				}
			}
		}

		public void Reset() {
			currentModelPosition  = Vector3.zero;
			currentModelTargetPosition = Vector3.zero;
			currentModelRoute 	  = string.Empty;
			currentModelActivity = string.Empty;
			// -1 marks that no sub-route or waypoint is selected.
			currentRouteSubRoute = -1;
			currentRouteWaypoint = -1;
		}

		public string id 
		{
			get { return data.AttributeValueOrDefault("id"); }
		}

		public string[] activityIds
		{
			get;
			set;
		}
		
		public string[] modelsAllowed 
		{
			get { return _modelsAllowed; }
		}
		
		public bool isInCategory(BuildslotEnum.CATEGORY category) 
		{
			foreach (string allowedCategory in modelsAllowed) 
			{
				if (BuildslotEnum.ParseCategory(allowedCategory) == category)
				{
					return true;
				}
			}
			
			return false;
		}

		public bool isBroken
		{
			get{ 
				// Only slots holding a building model can count as broken.
				if(isBuildOn && modelGameData.category == ModelEnum.CATEGORY.BUILDING)
					return brokenModules > 0;
				return false;
			}
		}

		public int brokenModules
		{
			get; set;
		}

		public bool isMoving
		{
			get; set;
		}

		public bool moveMissionComplete
		{
			get; set;
		}

		public bool isBuildOn 
		{
			get { return modelGameData != null; }
		}
		
		public Vector3 position 
		{
			get;
			set;
		}
		public ModelGameData modelGameData 
		{
			get {
				return mgd;
			}
			set {
				mgd = value;
			}
		}

		public bool isLocked 
		{
			get {
				return _isLocked;
			} 
			set {
				_isLocked = value;
			}
		}

		public DateTime lastYieldReset 
		{
			get; set;
		}

		private DateTime nextYieldTime 
		{
			get; set;
		}

		public float timeTillYield 
		{
			// A yield 30 seconds away gives 30; a time already passed is clamped to 0, which
			// hasReward treats as ready.
			get { return Mathf.Max(0, (float)(nextYieldTime - DateTime.Now).TotalSeconds); }
		}

		public void ResetYield()
		{
			ResetYield(0);
		}

		public void ResetYield(int yieldTime) 
		{
			lastYieldReset = DateTime.Now;

			if (isBuildOn)
				nextYieldTime  = DateTime.Now.AddSeconds(yieldTime > 0 ? yieldTime : modelGameData.yieldTime);
			else
				nextYieldTime  = DateTime.Now;

			// A new cycle also clears movement and the mission flag, so a movable model must
			// complete its mission again before it has a reward.
			isMoving = false;
			moveMissionComplete = false;
			currentRouteProgress = 0;
		}

		public bool hasReward
		{
			// Empty or broken slots never reward; buildings and creatures wait for the timer,
			// other movable models wait for moveMissionComplete.
			get { if (!isBuildOn || isBroken) return false;

				if (modelGameData.category == ModelEnum.CATEGORY.BUILDING || modelGameData.category == ModelEnum.CATEGORY.CREATURE)
					return timeTillYield == 0;
				else if (modelGameData.canMove)
					return moveMissionComplete;
				else
					return false;
			}
		}


		public Vector3 currentModelPosition
		{
			get;
			set;
		}
		
		public Vector3 currentModelTargetPosition
		{
			get;
			set;
		}
		
		public string currentModelActivity
		{
			get;
			set;
		}
		
		public string currentModelRoute
		{
			get;
			set;
		}
		
		public int currentRouteSubRoute
		{
			get;
			set;
		}
		
		public int currentRouteWaypoint
		{
			get;
			set;
		}
		
		public float currentRouteTime
		{
			get;
			set;
		}
		
		public float currentRouteProgress
		{
			get;
			set;
		}
	}
}
