using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// A brick lying on the island for the player to tap. The flag makes sure it is counted
	/// once, however many pickups it falls into before its fly-off ends.
	/// </summary>
	public class RewardBrick : MonoBehaviour {
		public bool hasBeenCollected { get; set; }
	}
}
