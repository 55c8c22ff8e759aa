using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// A small build the player can drag around the island. While it may be moved its model
	/// hops in place and a crosshair marker sits under it. It keeps BuildSlot's Awake, which
	/// AddModel relies on.
	/// </summary>
	public class MicroBuildSlot : BuildSlot {
		private const float JUMP_HEIGHT = 1f;
		private const float JUMPS_PER_SECOND = 1.5f;

		public bool moveable { get; set; }

		private bool jumping;
		private float jumpStart;
		private Vector3 modelRestPos;
		private GameObject crosshair;

		public void StartJumpAnim() {
			if (jumping || model == null)
				return;
			jumping = true;
			jumpStart = Time.time;
			modelRestPos = model.transform.localPosition;
		}

		public void StopJumpAnim() {
			if (!jumping)
				return;
			jumping = false;
			if (model != null)
				model.transform.localPosition = modelRestPos;
		}

		public void Update() {
			if (!jumping || model == null)
				return;
			float hop = Mathf.Abs(Mathf.Sin((Time.time - jumpStart) * Mathf.PI * JUMPS_PER_SECOND));
			model.transform.localPosition = modelRestPos + Vector3.up * hop * JUMP_HEIGHT;
		}

		/// <summary>
		/// Takes over the marker shown while dragging; an earlier one is removed.
		/// </summary>
		public void AddCrosshair(GameObject marker) {
			RemoveDragVisuals();
			crosshair = marker;
			crosshair.transform.parent = transform;
			crosshair.transform.localPosition = Vector3.zero;
			crosshair.transform.localRotation = Quaternion.identity;
		}

		public void RemoveDragVisuals() {
			if (crosshair != null)
				Destroy(crosshair);
			crosshair = null;
		}
	}
}
