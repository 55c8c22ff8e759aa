using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// Switches a prebuilt model or base plate between its detailed version (level 0, near) and
	/// an optional reduced one (level 1, the island overview). Without a low version the
	/// detailed one stays shown.
	/// </summary>
	public class LODModel : MonoBehaviour {
		public GameObject high;
		public GameObject low;

		private int level = -1;

		public void Init() {
			level = -1;
			SetLODState(0);
		}

		public void SetLODState(int level) {
			if (level == this.level)
				return;
			this.level = level;

			bool showLow = level > 0 && low != null;
			if (high != null)
				high.SetActive(!showLow);
			if (low != null)
				low.SetActive(showLow);
		}
	}
}
