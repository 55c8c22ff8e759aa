using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace view.components.build
{
	/// <summary>
	/// One module of a model in the builder: its bricks start loose, are put together
	/// (PlaceBricksCorrect) and the assembled piece is dragged into its slot. While it rests,
	/// its bricks can be drawn as one combined mesh per material.
	/// </summary>
	public class BrickGroup : MonoBehaviour
	{
		public delegate void BrickGroupEvent(BrickGroup group);

		public event BrickGroupEvent OnBricksPlacedCorrect;

		public string id;
		// Set in the inspector: a locked group is no snap target; the debug flag snaps any drag.
		public bool locked;
		public bool debugSnappedIntoPlace;

		public bool isPlacedCorrect { get; set; }
		public bool isAssembled { get; private set; }
		public bool singleBrick { get; set; }
		public bool dragable { get; set; }

		public Vector3 lastPlacedPos { get; set; }
		// World position of the group's slot, saved by SaveStartPosition.
		public Vector3 startPosition { get; private set; }
		public List<string> similarGroupIds { get; set; } = new List<string>();

		public Quaternion origRot { get; set; }
		public bool origRotSet { get; set; }

		private bool boundsSet;
		private Bounds fixedBounds;
		private IEnumerator assembly;
		private IEnumerator combining;
		private List<GameObject> combinedCopies = new List<GameObject>();
		private List<Renderer> hiddenRenderers = new List<Renderer>();

		public Brick[] brickChildren
		{
			get { return GetComponentsInChildren<Brick>(true); }
		}

		/// <summary>
		/// World bounds of the group. A value set from outside is kept; otherwise they are
		/// measured from the renderers where the group is now.
		/// </summary>
		public Bounds bounds
		{
			get { return boundsSet ? fixedBounds : GetCalculatedBounds(); }
			set
			{
				fixedBounds = value;
				boundsSet = true;
			}
		}

		public Bounds GetCalculatedBounds()
		{
			return ModelFactory.GetBounds(gameObject, false);
		}

		public void SaveStartPosition()
		{
			startPosition = transform.position;
		}

		/// <summary>
		/// Moves every brick to its assembled local pose, one after another brickInterval apart,
		/// each over moveTime (position) and rotateTime (rotation), after delay. All zero puts
		/// them there at once. Ends with isAssembled set and OnBricksPlacedCorrect raised.
		/// </summary>
		public void PlaceBricksCorrect(float moveTime = 0.4f, float rotateTime = 0.4f, float brickInterval = 0.05f, float delay = 0f)
		{
			StartAssembly(moveTime, rotateTime, brickInterval, delay, false);
		}

		/// <summary>
		/// The same without easing or stagger: every brick goes straight to its pose together with
		/// the snap hop of the group.
		/// </summary>
		public void PlaceBricksCorrectLinear()
		{
			StartAssembly(0.22f, 0.22f, 0f, 0f, true);
		}

		void StartAssembly(float moveTime, float rotateTime, float brickInterval, float delay, bool linear)
		{
			if (assembly != null)
			{
				StopCoroutine(assembly);
				assembly = null;
			}
			if (combining != null)
			{
				StopCoroutine(combining);
				combining = null;
			}
			// Moving bricks are shown one by one, not through a stale combined copy.
			RemoveCombinedCopy();

			if ((moveTime <= 0 && rotateTime <= 0 && delay <= 0) || !gameObject.activeInHierarchy)
			{
				FinishAssembly();
				return;
			}
			assembly = Assemble(moveTime, rotateTime, brickInterval, delay, linear);
			StartCoroutine(assembly);
		}

		IEnumerator Assemble(float moveTime, float rotateTime, float brickInterval, float delay, bool linear)
		{
			if (delay > 0)
				yield return new WaitForSeconds(delay);

			Brick[] bricks = brickChildren;
			Vector3[] fromPos = new Vector3[bricks.Length];
			Quaternion[] fromRot = new Quaternion[bricks.Length];
			for (int i = 0; i < bricks.Length; i++)
			{
				fromPos[i] = bricks[i].transform.localPosition;
				fromRot[i] = bricks[i].transform.localRotation;
			}

			float duration = Mathf.Max(moveTime, rotateTime) + brickInterval * Mathf.Max(0, bricks.Length - 1);
			float t = 0;
			while (t < duration)
			{
				t += Time.deltaTime;
				for (int i = 0; i < bricks.Length; i++)
				{
					float own = t - brickInterval * i;
					float kp = Progress(own, moveTime, linear);
					float kr = Progress(own, rotateTime, linear);
					bricks[i].transform.localPosition = Vector3.Lerp(fromPos[i], bricks[i].startPosition, kp);
					bricks[i].transform.localRotation = Quaternion.Slerp(fromRot[i], bricks[i].startRotation, kr);
				}
				yield return null;
			}
			assembly = null;
			FinishAssembly();
		}

		static float Progress(float time, float length, bool linear)
		{
			if (length <= 0)
				return time >= 0 ? 1f : 0f;
			float k = Mathf.Clamp01(time / length);
			// Eases in and out unless linear.
			return linear ? k : k * k * (3f - 2f * k);
		}

		void FinishAssembly()
		{
			foreach (Brick b in brickChildren)
			{
				b.transform.localPosition = b.startPosition;
				b.transform.localRotation = b.startRotation;
				b.isAtStartpos = true;
			}
			isAssembled = true;
			if (OnBricksPlacedCorrect != null)
			{
				OnBricksPlacedCorrect(this);
			}
		}

		/// <summary>
		/// Replaces the bricks' visible renderers by one mesh per material under the group, built
		/// from the bricks where they are after delay seconds (0: now).
		/// </summary>
		public void CreateCombinedCopy(float delay)
		{
			if (combining != null)
			{
				StopCoroutine(combining);
				combining = null;
			}
			if (delay > 0 && gameObject.activeInHierarchy)
			{
				combining = CombineLater(delay);
				StartCoroutine(combining);
			}
			else
			{
				Combine();
			}
		}

		IEnumerator CombineLater(float delay)
		{
			yield return new WaitForSeconds(delay);
			combining = null;
			Combine();
		}

		void Combine()
		{
			RemoveCombinedCopy();

			Dictionary<Material, List<CombineInstance>> parts = new Dictionary<Material, List<CombineInstance>>();
			Matrix4x4 toGroup = transform.localToWorldMatrix.inverse;
			List<Renderer> used = new List<Renderer>();
			foreach (Brick b in brickChildren)
			{
				foreach (MeshFilter mf in b.GetComponentsInChildren<MeshFilter>())
				{
					MeshRenderer mr = mf.GetComponent<MeshRenderer>();
					// Renderers switched off elsewhere (hidden decoration bases) stay off.
					if (mr == null || !mr.enabled || mf.sharedMesh == null || mr.sharedMaterial == null)
						continue;
					CombineInstance ci = new CombineInstance();
					ci.mesh = mf.sharedMesh;
					ci.subMeshIndex = 0;
					ci.transform = toGroup * mf.transform.localToWorldMatrix;
					if (!parts.ContainsKey(mr.sharedMaterial))
						parts.Add(mr.sharedMaterial, new List<CombineInstance>());
					parts[mr.sharedMaterial].Add(ci);
					used.Add(mr);
				}
			}

			foreach (KeyValuePair<Material, List<CombineInstance>> kvp in parts)
			{
				GameObject go = new GameObject("Combined_" + kvp.Key.name);
				go.layer = gameObject.layer;
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
				Mesh mesh = new Mesh();
				mesh.CombineMeshes(kvp.Value.ToArray(), true, true);
				go.AddComponent<MeshFilter>().sharedMesh = mesh;
				go.AddComponent<MeshRenderer>().sharedMaterial = kvp.Key;
				combinedCopies.Add(go);
			}
			foreach (Renderer r in used)
			{
				r.enabled = false;
			}
			hiddenRenderers = used;
		}

		void RemoveCombinedCopy()
		{
			foreach (GameObject go in combinedCopies)
			{
				if (go != null)
				{
					// Taken out of the group at once, so bounds and hit tests this frame miss it.
					go.transform.parent = null;
					Destroy(go);
				}
			}
			combinedCopies = new List<GameObject>();
			foreach (Renderer r in hiddenRenderers)
			{
				if (r != null)
					r.enabled = true;
			}
			hiddenRenderers = new List<Renderer>();
		}
	}
}
