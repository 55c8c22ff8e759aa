using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// Something on the island that a model has to smash away. While a model clears it, the
	/// obstacle holds that model the way a BuildSlot holds its build. It is not a BuildSlot, so
	/// slot searches never pick it up. Its click collider sits on a child object.
	/// </summary>
	public class Obstacle : MonoBehaviour {
		public string id;
		[HideInInspector] public string areaId;

		[HideInInspector] public GameObject model;

		[HideInInspector] public bool isActive { get; set; }

		/// <summary>
		/// Id of the model clearing this obstacle, null while none is attached.
		/// </summary>
		public string currentClearingModel { get; private set; }

		private bool ownsModel;
		private float modelHeight;
		private BoxCollider madeCollider;

		public void Awake() {
			// Obstacles made at runtime get a child collider for clicks and placement tests;
			// Start fits it to the model built into the obstacle meanwhile.
			if (GetComponentInChildren<BoxCollider>() == null) {
				GameObject go = new GameObject("Collider");
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				madeCollider = go.AddComponent<BoxCollider>();
			}
		}

		public void Start() {
			if (madeCollider == null)
				return;
			Bounds b = ModelFactory.GetBounds(gameObject, false);
			if (b.size != Vector3.zero) {
				madeCollider.transform.position = b.center;
				madeCollider.center = Vector3.zero;
				madeCollider.size = b.size;
			}
		}

		public bool HasModel() {
			return model != null;
		}

		/// <summary>
		/// Puts the model in front of the obstacle (along its forward axis, just clear of its
		/// collider) facing it. With parent true the model was made only for this clear: the
		/// obstacle owns it and RemoveModel destroys it. It is never put inside the obstacle's
		/// hierarchy, because the obstacle is hidden as soon as it is cleared.
		/// </summary>
		public void AddModel(GameObject model, string modelId, bool parent) {
			this.model = model;
			currentClearingModel = modelId;
			ownsModel = parent;

			Bounds own = GetObstacleBounds();
			Bounds mb = ModelFactory.GetBounds(model, false);
			float reach = new Vector2(own.extents.x, own.extents.z).magnitude + new Vector2(mb.extents.x, mb.extents.z).magnitude;
			Vector3 front = transform.forward;
			front.y = 0;
			if (front == Vector3.zero)
				front = Vector3.forward;
			front.Normalize();

			model.transform.position = transform.position + front * reach;
			model.transform.rotation = Quaternion.LookRotation(-front, Vector3.up);
			modelHeight = mb.size.y;
		}

		public void RemoveModel() {
			if (ownsModel && model != null) {
				Destroy(model);
			}
			model = null;
			ownsModel = false;
			modelHeight = 0;
			currentClearingModel = null;
		}

		public float GetModelHeight() {
			return HasModel() ? modelHeight : 0;
		}

		Bounds GetObstacleBounds() {
			BoxCollider col = GetComponentInChildren<BoxCollider>();
			if (col != null && col.bounds.size != Vector3.zero)
				return col.bounds;
			return ModelFactory.GetBounds(gameObject, false);
		}
	}
}
