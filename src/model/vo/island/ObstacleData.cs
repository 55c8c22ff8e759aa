using System.Xml.Linq;
using UnityEngine;
using model.vo.state;

namespace model.vo.island
{
	/// <summary>
	/// An obstacle (grass, rubble or rock) that a certain model clears. Static obstacles come from
	/// the island XML; dynamic ones are made by clear missions and placed by the island view.
	/// </summary>
	public class ObstacleData
	{
		public ObstacleData()
		{
			id = string.Empty;
			modelId = string.Empty;
			modelRequired = string.Empty;
			isLocked = true;
		}

		/// <summary>
		/// The model that clears it defaults to the one ObstacleEnum names for its model id.
		/// </summary>
		public ObstacleData(XElement data) : this()
		{
			// The "id" attribute is required; a missing one throws.
			id = data.Attribute("id").Value;
			modelId = data.AttributeValueOrDefault("model-id");
			modelRequired = data.AttributeValueOrDefault("model-required", ObstacleEnum.GetModelRequired(modelId));
			isLocked = data.AttributeValueAsBoolean("locked", true);
		}

		public string id { get; set; }

		/// <summary>
		/// The obstacle's own model, e.g. "Grass".
		/// </summary>
		public string modelId { get; set; }

		/// <summary>
		/// The model that clears it, e.g. "31021_Bunny".
		/// </summary>
		public string modelRequired { get; set; }

		public bool isDynamic { get; set; }

		public bool isLocked { get; set; }

		public bool isCleared { get; set; }

		/// <summary>
		/// Smashed but not yet accepted by the player; not saved.
		/// </summary>
		public bool isReadyToBeCleared { get; set; }

		/// <summary>
		/// Whether the player owns the model that clears it (IslandData.CheckObstacleStatus).
		/// </summary>
		public bool playerCanClear { get; set; }

		/// <summary>
		/// Zero while a dynamic obstacle has no place yet.
		/// </summary>
		public Vector3 position { get; set; }

		// Create a state to be serialized or restore a previous state
		//---------------------------------------------------------------
		public ObstacleState GetState()
		{
			return new ObstacleState() {
				id = id,
				isLocked = isLocked,
				isCleared = isCleared,
				modelRequired = modelRequired,
				isDynamic = isDynamic,
				modelId = modelId,
				position = position
			};
		}

		public void SetState(ObstacleState state)
		{
			isLocked = state.isLocked;
			isCleared = state.isCleared;
			modelRequired = state.modelRequired;
			isDynamic = state.isDynamic;
			modelId = state.modelId;
			position = state.position;
		}
	}
}
