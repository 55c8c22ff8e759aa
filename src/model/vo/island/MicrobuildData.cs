using System.Collections.Generic;
using UnityEngine;
using model.vo.legomodel;
using model.vo.state;

namespace model.vo.island
{
	/// <summary>
	/// A micro build placed on an island, with the build slots it is linked to.
	/// </summary>
	public class MicrobuildData
	{
		public MicrobuildData()
		{
			id = string.Empty;
			connectedBuildSlotIds = new List<string>();
			rotation = Quaternion.identity;
		}

		/// <summary>
		/// A number as text, unique on the island.
		/// </summary>
		public string id { get; set; }

		public ModelGameData modelGameData { get; set; }

		public Vector3 position { get; set; }

		public Quaternion rotation { get; set; }

		/// <summary>
		/// True while the player is still placing it.
		/// </summary>
		public bool moveable { get; set; }

		public List<string> connectedBuildSlotIds { get; set; }

		// Create a state to be serialized or restore a previous state
		//---------------------------------------------------------------
		public MicrobuildState GetState()
		{
			return new MicrobuildState() {
				id = id,
				connectedBuildSlotIds = connectedBuildSlotIds,
				modelId = modelGameData != null ? modelGameData.id : string.Empty,
				position = position,
				rotation = rotation
			};
		}

		/// <summary>
		/// The model is not restored here; the caller looks it up by the state's modelId.
		/// </summary>
		public void SetState(MicrobuildState state)
		{
			id = state.id;
			connectedBuildSlotIds = state.connectedBuildSlotIds != null ? state.connectedBuildSlotIds : new List<string>();
			position = state.position;
			rotation = state.rotation;
		}
	}
}
