/*
 * A spot on the island that can hold a baseplate and a model. When a model is placed, the slot
 * hides the child objects it had at Awake and shows them again when the model is removed. It works
 * out where info bubbles anchor, in the order minifig, then built model, then the slot itself. It
 * can loop a distance-attenuated ambience sound. It shares one instanced material across all child
 * renderers of a particular shader, so TouchDown can tint them together.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using view.components.sound;

namespace view.components.island {
	public class BuildSlot : MonoBehaviour {
		public string id;
		[HideInInspector] public string areaId;

		public model.vo.legomodel.ModelGameData modelGameData { get; set; }

		[HideInInspector] public GameObject model;
		[HideInInspector] public GameObject baseplate;
		[HideInInspector] public GameObject minifig;

		[HideInInspector] public bool isLocked { get; set; }
		[HideInInspector] public bool isBuildOn { get; set; }
		[HideInInspector] public IslandArea islandArea { get; set; }

		private float modelHeight;
		/// <summary>
		/// Snapshot taken at Awake, including this transform. Objects added later, such as the
		/// baseplate and model, are not in it.
		/// </summary>
		private Transform[] existingChildren;

		private bool uniquifiedMaterials = false;
		private Material myCombiColorMaterial;

		private IEnumerator ambienceRoutine;


		public void Awake() {
			existingChildren = transform.GetComponentsInChildren<Transform>();
		}

		public void OnDestroy() {
			StopBuildingAmbience();
		}

		/// <summary>
		/// Simulates a click by projecting the slot's world position to screen space and passing it
		/// to Island.HandleInput; does nothing if there is no main camera.
		/// </summary>
		public void DebugClick() {
			if (Camera.main == null)
				return;

			Island island = FindObjectOfType<Island>();

			model.vo.InputVO inputVo = new model.vo.InputVO();
			inputVo.onDown = true;
			inputVo.type = global::model.vo.InputVO.INPUT_TYPE.CLICK;
			inputVo.posititon = Camera.main.WorldToScreenPoint(transform.position);

			island.HandleInput(inputVo);
		}

		public void StartUnlockSequence() {
		}

		public bool HasBaseplate() {
			return baseplate != null;
		}

		public void AddBaseplate(GameObject baseplate) {
			this.baseplate = baseplate;
			baseplate.name = "baseplate_" + id;
			baseplate.transform.parent = transform;
			baseplate.transform.localPosition = Vector3.zero;
			baseplate.transform.localRotation = Quaternion.Euler(0, 0, 0);

			// The first MiniFig under the baseplate becomes the preferred info bubble anchor.
			MiniFig[] minifigs = baseplate.GetComponentsInChildren<MiniFig>();
			if (minifigs.Length > 0) {
				minifig = minifigs.First().gameObject;
			}

			SetLayer(baseplate, gameObject.layer);
			UniqueifyMaterials();
		}

		public bool HasModel() {
			return model != null;
		}

		public void AddModel(GameObject model) {
			AddModel(model, true);
		}

		public void AddModel(GameObject model, bool parent) {
			this.model = model;

			ModelEffects effects = model.GetComponentInChildren<ModelEffects>();
			if (effects != null) {
				effects.StartEffects();
			}

			foreach(Transform t in existingChildren) {
				// Skips the slot itself, so only its original children are hidden; the null check
				// covers children destroyed since Awake.
				if (t != transform && t != null)
					t.gameObject.SetActive(false);
			}

			if (parent) {
				model.transform.parent = transform;
				model.transform.localPosition = Vector3.zero;
				model.transform.localRotation = Quaternion.Euler(0, 0, 0);
			}
			else {
				model.transform.position = transform.position;
				model.transform.rotation = transform.rotation;
			}

			Bounds b = ModelFactory.GetBounds(model, false);
			// Height is read before the LOD recalculation below.
			modelHeight = b.size.y;

			// Recalc bounds because above call - getbounds for model - only get furthest visible LOD bounds (i.e the smallest one)
			LODGroup lod = model.GetComponent<LODGroup>();
			if (lod != null) {
				lod.RecalculateBounds();
			}

			SetLayer(model, gameObject.layer);
			UniqueifyMaterials();
		}


		public void StartBuildingAmbience() {
			ambienceRoutine = PlayBuildingAmbience();
			StartCoroutine(ambienceRoutine);
		}

		IEnumerator PlayBuildingAmbience() {
			// Random.Range with ints excludes the maximum, so the wait is 4 to 8 whole seconds.
			yield return new WaitForSeconds(UnityEngine.Random.Range(4,9));

			float distToCam = Vector3.Distance(this.transform.position, Camera.main.transform.position);
			if (distToCam < 150f) {
				AudioSource randomActivity = SoundManager.instance.PlaySound (SoundNames.FX_HOUSE_ACTIVITY_RANDOM);
				// Volume falls linearly with distance, for example 75 units away gives 0.5; from
				// 150 up no sound plays.
				randomActivity.volume = 1f - Mathf.Clamp01(distToCam / 150f);
			}
			// Restarts itself and stores the new enumerator, so StopBuildingAmbience always stops
			// the loop that is currently running.
			ambienceRoutine = PlayBuildingAmbience();
			StartCoroutine(ambienceRoutine);
		}

		public void StopBuildingAmbience() {
			if (ambienceRoutine != null)
				StopCoroutine(ambienceRoutine);
		}

		public void ShowAsBroken() {
			if (isBuildOn) {
				// Only the first transform named "Repair" is hidden, and only when isBuildOn;
				// model must then be set.
				var repairs = model.GetComponentsInChildren<Transform>().Where(m => m.name == "Repair");
				if (repairs.Count() > 0)
					repairs.First().gameObject.SetActive(false);

				ModelEffects effects = model.GetComponentInChildren<ModelEffects>();
				if (effects != null) {
					effects.StopEffects();
				}
			}
		}

		public void RemoveModel() {
			Destroy(model);
			model = null;
			foreach(Transform t in existingChildren) {
				if (t != null)
					t.gameObject.SetActive(true);
			}
			// Clearing the flag makes the next TouchDown rerun UniqueifyMaterials;
			// myCombiColorMaterial is kept and reused for the new renderers.
			uniquifiedMaterials = false;
		}

		public void CenterModel() {
			model.transform.position = transform.position;
			model.transform.rotation = transform.rotation;
		}

		public float GetModelHeight() {
			return isBuildOn ? modelHeight : 0;
		}

		public Vector3 GetInfoBubblePosition() {
			return GetInfoBubblePosition(false);
		}

		public Vector3 GetInfoBubblePosition(bool ignoreModels) {
			// This method, GetInfoBubbleOffset and GetInfoBubbleTarget use the same priority
			// order; change them together.
			if (minifig != null && ignoreModels == false) {
				return minifig.transform.position + new Vector3(0, 5, 0);
			} else if (isBuildOn && ignoreModels == false && model) {
				return model.transform.position + new Vector3(0, modelHeight, 0);
			} else {
				return transform.position + new Vector3(0, 2, 0);
			}
		}

		public Vector3 GetInfoBubbleOffset(bool ignoreModels = false) {
			if (minifig != null && ignoreModels == false) {
				return new Vector3(0, 5, 0);
			} else if (isBuildOn && ignoreModels == false && model) {
				return new Vector3(0, modelHeight, 0);
			} else {
				return new Vector3(0, 2, 0);
			}
		}

		public GameObject GetInfoBubbleTarget(bool ignoreModels = false) {
			if (minifig != null && ignoreModels == false) {
				return minifig;
			} else if (isBuildOn && ignoreModels == false && model) {
				return model;
			} else {
				return gameObject;
			}
		}
		
		public void AddBoxCollider() {
			// Check in Baseplate if something should be clickable
			MeshFilter[] children = this.GetComponentsInChildren<MeshFilter>();
			foreach(MeshFilter c in children) {
				// Only children named "combined_opaque" get a click proxy pointing back to this
				// slot, plus a MeshCollider using the same mesh; existing proxies are not
				// duplicated.
				if(c.name == "combined_opaque" && c.gameObject.GetComponent<BuildSlotClickeable>() == null) {
					BuildSlotClickeable clickeable = c.gameObject.AddComponent<BuildSlotClickeable>();
					clickeable.parentSlot = this;
					
					MeshCollider collider = c.gameObject.AddComponent<MeshCollider>();
					collider.sharedMesh = c.sharedMesh;
				}
			}
			// EMPTY BoxCollider for sorting above everything like other BuildSlots
			if (gameObject.GetComponent<BoxCollider>() == null) {
				BoxCollider col = gameObject.AddComponent<BoxCollider>();
				col.size = new Vector3(0f,0f,0f);
				col.center = new Vector3(0f,0f,0f);
			}

			// The model gets a box collider from ModelFactory only if it has none.
			if (HasModel() && model.GetComponent<BoxCollider>() == null)  {
				ModelFactory.AddBoxCollider(model, true);
			}
		}

		void UniqueifyMaterials() {
			uniquifiedMaterials = true;

			MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
			foreach(var r in renderers) {
				if(r.sharedMaterial != null && r.sharedMaterial.shader.name == "LegoCombiColored") {
					if(myCombiColorMaterial == null) {
						// Reading Renderer.material creates an instance; the first one is kept and
						// assigned to every matching renderer, so one color change tints them all.
						myCombiColorMaterial = r.material;
					}
					r.sharedMaterial = myCombiColorMaterial;
				}
			}
		}

		void SetLayer(GameObject model, int layer) {
			Transform[] transforms = model.GetComponentsInChildren<Transform>();
			foreach (Transform t in transforms) {
				t.gameObject.layer = layer;
			}
		}

		public void TouchDown(){
			if(!uniquifiedMaterials) {
				UniqueifyMaterials();
			}

			if(myCombiColorMaterial != null) {
				// Darkens to a dark grey, and TouchColorDelay returns it to black after 0.1
				// seconds.
				myCombiColorMaterial.color = new Color(0.2f, 0.2f, 0.2f, 1f);
			}
			StartCoroutine(TouchColorDelay());
		}

		IEnumerator TouchColorDelay(){
			yield return new WaitForSeconds(0.1f);
			if(myCombiColorMaterial != null) {
				myCombiColorMaterial.color = Color.black;
			}
		}


		public void TouchRelease(){
			if(myCombiColorMaterial != null) {
				myCombiColorMaterial.color = Color.black;
			}
		}
	}
}
