using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// The effects of a built model (smoke, sparkles, ...): its particle systems and any wired
	/// effect objects. They run while the model stands on its slot and stop when it is shown
	/// as broken.
	/// </summary>
	public class ModelEffects : MonoBehaviour {
		[SerializeField] private GameObject[] effects;

		public void StartEffects() {
			SetEffectsActive(true);
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
				if (!ps.isPlaying)
					ps.Play();
			}
		}

		public void StopEffects() {
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
				ps.Stop();
			}
			SetEffectsActive(false);
		}

		void SetEffectsActive(bool value) {
			if (effects == null)
				return;
			foreach (GameObject go in effects) {
				if (go != null)
					go.SetActive(value);
			}
		}
	}
}
