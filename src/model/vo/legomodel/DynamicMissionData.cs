using System.Collections.Generic;

namespace model.vo.legomodel
{
	/// <summary>
	/// For each building or creature model id, the microbuild ids that a dynamic MICROBUILDS
	/// mission on it may ask for (sitemap "microbuild-mission/mission").
	/// </summary>
	public class DynamicMissionData
	{
		private Dictionary<string, List<string>> microbuildMissions = new Dictionary<string, List<string>>();

		public DynamicMissionData()
		{
		}

		/// <summary>
		/// A second call for the same model id replaces the first list.
		/// </summary>
		public void AddMicrobuildMissions(string modelId, List<string> microbuildIds)
		{
			microbuildMissions[modelId] = microbuildIds;
		}

		/// <summary>
		/// Null when the model has no microbuild missions.
		/// </summary>
		public List<string> GetMicrobuildMissions(string modelId)
		{
			List<string> microbuildIds;
			return microbuildMissions.TryGetValue(modelId, out microbuildIds) ? microbuildIds : null;
		}
	}
}
