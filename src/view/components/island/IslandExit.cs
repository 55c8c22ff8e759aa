using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// The spot an island exit bubble floats at; its id matches an ExitData. It is shown while
	/// the exit is unlocked.
	/// </summary>
	public class IslandExit : MonoBehaviour {
		public string id;

		[HideInInspector]
		public bool isActive { get; set; }
	}
}
