/*
 * Holds an island exit read from XML: its id, the island it leads to, a bought flag, and a lock
 * flag that starts true. GetState and SetState copy only the lock and bought flags to and from
 * ExitState; id and islandId come from the XML alone.
 */
using UnityEngine;
using System.Xml.Linq;
using model.vo.state;

namespace model.vo.island
{
	public class ExitData
	{
		private XElement data;

		public ExitData(XElement data) {
			id      = data.AttributeValueOrDefault("id", string.Empty);
			islandId= data.AttributeValueOrDefault("island-id", string.Empty);
			isBought = data.AttributeValueAsBoolean("bought");
			isLocked = true;
		}
		
		// Create a state to be serialized or restore a previous state
		//---------------------------------------------------------------
		public ExitState GetState() {
			return new ExitState() { 
				id = id,
				isLocked = isLocked,
				isBought = isBought,
			};
		}
		
		public void SetState(ExitState state) {
			isLocked = state.isLocked;
			isBought = state.isBought;
		}
		
		public string id {
			get;
			set;
		}
		
		public string islandId {
			get;
			set;
		}
		
		public bool isLocked {
			get;
			set;
		}

		public bool isBought {
			get;
			set;
		}
	}
}
