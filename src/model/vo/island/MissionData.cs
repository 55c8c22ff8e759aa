using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using model.vo.state;

namespace model.vo.island
{
	/// <summary>
	/// One mission of an island: the missions it waits for, its goals and its rewards. Static
	/// missions come from the island XML, dynamic ones are made in code or restored from a save.
	/// </summary>
	public class MissionData
	{
		public MissionData()
		{
			id = string.Empty;
			islandId = string.Empty;
			missionDependencies = new List<string>();
			goals = new GoalData[0];
			rewards = new RewardData[0];
		}

		public MissionData(XElement data) : this()
		{
			// The "id" attribute is required; a missing one throws.
			id = data.Attribute("id").Value;
			missionDependencies = CommaSeparator.AsStringList(data.AttributeValueOrDefault("dependencies"));
			goals = data.Descendants("goal").Select(g => new GoalData(g)).ToArray();
			rewards = data.Descendants("reward").Select(r => new RewardData(r)).ToArray();
		}

		public string id { get; set; }

		public string islandId { get; set; }

		public bool isDynamic { get; set; }

		public bool isActive { get; set; }

		public bool isCompleted { get; set; }

		/// <summary>
		/// Ids of the missions of the same island that must be completed first; empty for none.
		/// </summary>
		public List<string> missionDependencies { get; set; }

		public GoalData[] goals { get; set; }

		public RewardData[] rewards { get; set; }

		/// <summary>
		/// The first goal, or null for a mission without goals.
		/// </summary>
		public GoalData GetMainGoal()
		{
			return goals.FirstOrDefault();
		}

		public void AddReward(RewardData reward)
		{
			rewards = rewards.Concat(new RewardData[] { reward }).ToArray();
		}

		// Create a state to be serialized or restore a previous state
		//---------------------------------------------------------------
		public MissionState GetState()
		{
			return new MissionState() {
				id = id,
				isCompleted = isCompleted,
				isDynamic = isDynamic,
				rewardStates = rewards.Select(r => r.GetState()).ToList(),
				goalStates = goals.Select(g => g.GetState()).ToList()
			};
		}

		/// <summary>
		/// Goals and rewards that match the saved ones in number are updated in place, so a static
		/// mission keeps what the state does not store. Otherwise, as for a restored dynamic
		/// mission, they are rebuilt from the state.
		/// </summary>
		public void SetState(MissionState state)
		{
			isCompleted = state.isCompleted;
			isDynamic = state.isDynamic;

			if (goals.Length != state.goalStates.Count)
			{
				// The state does not keep the microbuild amount; rebuilt goals ask for one, as the
				// dynamic microbuild missions do.
				goals = state.goalStates.Select(g => new GoalData() { microbuildsRequiredAmount = 1 }).ToArray();
			}
			for (int i = 0; i < goals.Length; i++)
			{
				goals[i].SetState(state.goalStates[i]);
			}

			if (rewards.Length != state.rewardStates.Count)
			{
				rewards = state.rewardStates.Select(r => new RewardData()).ToArray();
			}
			for (int i = 0; i < rewards.Length; i++)
			{
				rewards[i].SetState(state.rewardStates[i]);
			}
		}
	}
}
