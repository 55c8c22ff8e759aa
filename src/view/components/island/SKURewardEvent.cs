using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// Event arguments that carry a reward's data to handlers.
	/// </summary>
	public class SKURewardEvent : System.EventArgs {
		public SKURewardEvent():base(){
		}

		public model.vo.island.RewardData RewardData {
			get;set;
		}
	}
}
