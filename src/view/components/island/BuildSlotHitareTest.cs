/*
 * Keeps a dragged object clear of no-build meshes and of registered avoidable boxes, using a tall
 * trigger box set by SetBoxCollider. The no-build state comes from trigger callbacks, from an
 * explicit overlap query in ForceCheckPosition, or from a downward raycast in HistTestPos.
 * MoveToPoint tests the target and, if it is blocked, steps toward it along x and z until it gets
 * no closer. lastOkPos records the last accepted position. SetBoxCollider must run before any
 * check that reads mainCollider.
 */
using UnityEngine;
using System.Collections.Generic;

namespace view.components.island {
	public class BuildSlotHitareTest : MonoBehaviour {
		private bool insideBuildslot = false;
		/// <summary>
		/// A single flag rather than a count, so leaving any NoBuildMesh clears it even if another
		/// still overlaps.
		/// </summary>
		private bool insideNoBuildArea = false;
		private BoxCollider mainCollider;

		private List<BoxCollider> avoidables = new List<BoxCollider>();

		[SerializeField]
		private bool debugDrawColliders = false;

		private Vector3 _lastOkPos;

		public void Awake() {
			// A kinematic rigidbody is needed for trigger events on this object.
			if (gameObject.GetComponent<Rigidbody>() == null) {
				Rigidbody rb = gameObject.AddComponent<Rigidbody>();
				rb.isKinematic = true;
				rb.interpolation = RigidbodyInterpolation.Extrapolate;
			}
		}

		void OnDrawGizmos() {
			if (debugDrawColliders) {
				for (int i = 0; i < avoidables.Count; i++) {
					if (avoidables[i] != null)
						Gizmos.DrawCube(avoidables[i].gameObject.transform.position, avoidables[i].size);
				}
			}
		}

		public Vector3 lastOkPos {
			get { return _lastOkPos; }
			set { _lastOkPos = value; }
		}

		public void SetBoxCollider(Bounds bounds) {
			BoxCollider boxCol = GetComponent<BoxCollider>();
			if (boxCol != null)
				Destroy(boxCol);

			// The height is forced to 100 so the trigger spans the terrain vertically whatever the
			// model's height.
			boxCol = gameObject.AddComponent<BoxCollider>();
			Vector3 size = bounds.size;
			size.y = 100;
			boxCol.size = size;
			boxCol.isTrigger = true;

			mainCollider = boxCol;
			lastOkPos = transform.position;
		}

		public void AddAvoidAble(BoxCollider col) {
			avoidables.Add(col);
		}

		public void RemoveAvoidAble(BoxCollider col) {
			avoidables.Remove(col);
		}

		public void MoveToPoint(Vector3 p) {
			_lastOkPos = transform.position;

			RaycastHit hit = new RaycastHit();
			// HistTestPos moves the transform to p as a side effect, so on success the object
			// stays at p; only the stored _lastOkPos is snapped to the island height.
			if (!HistTestPos(p)) {
				//if the position is valid move to it unchanged 

				Ray r = new Ray(p + Vector3.up * 100, Vector3.down);
				IslandMesh.instance.GetComponent<Collider>().Raycast(r, out hit, 5000);

				p.y = hit.point.y;
				_lastOkPos = p;
			} else {
				// else move in a direction that grows in all directions successively and try again


				// reset to last valid position
				transform.position = _lastOkPos;

				const float scale_factor = 0.25f;
				float xStep = (p.x > transform.position.x) ? scale_factor : -scale_factor;
				float zStep = (p.z > transform.position.z) ? scale_factor : -scale_factor;

				// make sure we need to move...
				if ((transform.position - p).magnitude < 2) {
					return;
				}

				//this works best with p beeing an integer, if not it will stop a little before getting to p
				float distPP = 5555555f;
				float distPPcalc = 0;
				int maxLoop = 9999;
				Vector3 movVec = transform.position;
				Vector3 retVec = transform.position;
				Vector3 moved = transform.position;
				// Each pass moves x, then z, by 0.25 toward p, but only while that axis is over 1
				// unit away and the step is unblocked. The loop ends when the distance stops
				// shrinking. Example: with the target 3 units away on x and nothing in the way, x
				// stops at 2.0, where the remaining gap is exactly 1. maxLoop caps the loop at
				// 9999 passes.
				do {
					distPPcalc = distPP;
					retVec = moved;

					if (Mathf.Abs(moved.x - p.x) > 1) {
						movVec = moved;
						moved += new Vector3(xStep, 0, 0);

						if (HistTestPos(moved)) {
							moved = movVec;
						}
					}

					if (Mathf.Abs(moved.z - p.z) > 1) {
						movVec = moved;
						moved += new Vector3(0, 0, zStep);

						if (HistTestPos(moved)) {
							moved = movVec;
						}
					}
					// Distance is measured from movVec, the position before the last step attempt,
					// and the position kept is retVec from the start of the final pass.
					Vector3 ppVec = movVec - p;
					ppVec.y = 0;
					distPP = ppVec.magnitude;
					maxLoop--;

					if (maxLoop < 0) {
						break;
					}
				} while (distPP < distPPcalc);

				moved = retVec;
				Ray r = new Ray(moved + Vector3.up * 100, Vector3.down);
				hit.point = moved;
				// Snaps the final position onto the island surface by casting down from 100 above
				// it.
				IslandMesh.instance.GetComponent<Collider>().Raycast(r, out hit, 5000);
				moved.y = hit.point.y;

				transform.position = moved;
				_lastOkPos = moved;
			}
		}

		/// <summary>
		/// Returns true when pos is blocked; it always leaves the transform at pos and resets
		/// insideNoBuildArea.
		/// </summary>
		private bool HistTestPos(Vector3 pos) {
			transform.position = pos;
			// The ray direction is normalized, so the 10000 factor does not limit its length.
			Ray r = new Ray(pos + Vector3.up * 100, Vector3.down * 10000);
			RaycastHit[] allHitsForAll = Physics.RaycastAll(r);
			insideNoBuildArea = false;
			foreach (RaycastHit hit in allHitsForAll) {
				if (hit.collider.gameObject.GetComponent<NoBuildMesh>() != null) {
					return true;
				}
			}

			if (insideAvoidable()) {
				return true;
			}

			return false;
		}

		public bool CheckPosition() {
			// Relies on the cached trigger flag, and records the current position as lastOkPos
			// only when it passes.
			if (!insideNoBuildArea && !insideAvoidable()) {
				lastOkPos = transform.position;
				return true;
			} else {
				return false;
			}
		}

		public bool ForceCheckPosition() {
			// An overlap query over the box refreshes the no-build flag; a sweep would miss
			// colliders the box already overlaps.
			Collider[] allOverlaps = Physics.OverlapBox(mainCollider.bounds.center, mainCollider.bounds.extents);
			insideNoBuildArea = false;
			foreach (Collider hit in allOverlaps) {
				if (hit.gameObject.GetComponent<NoBuildMesh>() != null) {
					insideNoBuildArea = true;
				}
			}
			return CheckPosition();
		}

		private bool insideAvoidable() {
			foreach (BoxCollider col in avoidables) {
				if (col != null) {
					Bounds box = col.bounds;
					// Uses axis-aligned world bounds, so rotated boxes are tested by their
					// enclosing boxes; destroyed entries are skipped.
					if (box.Intersects(mainCollider.bounds)) {
						return true;
					}
				}
			}

			return false;
		}

		void OnTriggerEnter(Collider other) {
			if (other.gameObject.GetComponent<NoBuildMesh>() != null) {
				insideNoBuildArea = true;
			}
		}

		void OnTriggerExit(Collider other) {
			if (other.gameObject.GetComponent<NoBuildMesh>() != null) {
				insideNoBuildArea = false;
			}
		}
	}
}
