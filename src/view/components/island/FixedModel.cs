/*
 * A marker component holding a flag for whether materials are shared.
 */
using UnityEngine;

namespace view.components.island{
	public class FixedModel : MonoBehaviour {
		public bool sharedMaterials = false;
	}
}
