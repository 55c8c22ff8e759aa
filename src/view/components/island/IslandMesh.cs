using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// The walkable ground of the island. Placement and bubble code cast against its mesh
	/// collider through the static instance.
	/// </summary>
	public class IslandMesh : MonoBehaviour {
		public static IslandMesh instance;

		public MeshCollider meshCollider { get; private set; }

		public void Awake() {
			instance = this;
			meshCollider = GetComponent<MeshCollider>();
		}

		public void OnDestroy() {
			if (instance == this) {
				instance = null;
			}
		}
	}
}
