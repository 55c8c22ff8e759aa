using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// Marks the mesh collider (on the same object) of the island parts where nothing may be
	/// built or placed.
	/// </summary>
	public class NoBuildMesh : MonoBehaviour {
	}
}
