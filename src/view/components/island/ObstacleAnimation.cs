using System.Collections;
using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// Breaks an obstacle apart one part at a time while a creature smashes it. The parts are
	/// the direct children of this object unless a list is wired; each step shakes one part,
	/// shrinks it away and hides it.
	/// </summary>
	public class ObstacleAnimation : MonoBehaviour {
		[SerializeField] private Transform[] parts;
		[SerializeField] private float stepTime = 0.6f;

		private int currentPart;

		public bool isBusy { get; private set; }

		// Read lazily: the creature may find this object while it is still inactive, before any
		// Awake has run.
		Transform[] Parts {
			get {
				if (parts == null || parts.Length == 0) {
					parts = new Transform[transform.childCount];
					for (int i = 0; i < parts.Length; i++) {
						parts[i] = transform.GetChild(i);
					}
				}
				return parts;
			}
		}

		/// <summary>
		/// The part being smashed now, or about to be; this object once all are gone.
		/// </summary>
		public Transform GetCurTransform() {
			return IsTotallyDestroyed() ? transform : Parts[currentPart];
		}

		public bool IsTotallyDestroyed() {
			return currentPart >= Parts.Length;
		}

		public void DoAnimationStep() {
			if (isBusy || IsTotallyDestroyed())
				return;

			isBusy = true;
			if (gameObject.activeInHierarchy && stepTime > 0) {
				StartCoroutine(SmashPart(Parts[currentPart]));
			} else {
				// No coroutine runs on a hidden object: the part goes at once.
				FinishPart(Parts[currentPart]);
			}
		}

		IEnumerator SmashPart(Transform part) {
			Vector3 startPos = part.localPosition;
			Vector3 startScale = part.localScale;
			float t = 0;
			while (t < stepTime) {
				t += Time.deltaTime;
				float k = Mathf.Clamp01(t / stepTime);
				// Shakes sideways during the first half, then shrinks to nothing.
				float shake = k < 0.5f ? Mathf.Sin(k * 60f) * 0.1f : 0f;
				part.localPosition = startPos + new Vector3(shake, 0, 0);
				part.localScale = startScale * (k < 0.5f ? 1f : 2f - 2f * k);
				yield return null;
			}
			part.localPosition = startPos;
			FinishPart(part);
		}

		void FinishPart(Transform part) {
			// State first: hiding the part may hide this object too and stop the coroutine.
			currentPart++;
			isBusy = false;
			part.gameObject.SetActive(false);
		}
	}
}
