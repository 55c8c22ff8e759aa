using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// Marks a minifigure inside a base plate; the slot's info bubble is anchored on it.
	/// </summary>
	public class MiniFig : MonoBehaviour {
	}
}
