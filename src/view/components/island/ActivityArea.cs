/*
 * Picks random ground positions on the island and answers placement questions by raycasting
 * against its island and no-build mesh colliders. Awake turns the BoxColliders on this object into
 * area markers, weighted by footprint. GetRandomPosition picks a marker in proportion to that
 * weight, samples a point inside it, and rejects points inside build-slot bounds, off the island
 * mesh or over the no-build mesh. GetRandomPositionNoHit adds a sphere-cast check for nearby
 * slots, obstacles and decorations.
 */
using UnityEngine;
using System.Collections.Generic;

namespace view.components.island {
	public class ActivityArea : MonoBehaviour {

		private List<BoxCollider> buildSlotColliders;

		private MeshCollider islandMeshCollider;
		private MeshCollider noBuildMeshCollider;

		private List<AreaMarker> areaMarkers = new List<AreaMarker>();
		private float fullAreaSize;

		public void Awake() {
			// Requires IslandMesh and NoBuildMesh children that each carry a MeshCollider; every
			// later raycast uses these two.
			islandMeshCollider = GetComponentInChildren<IslandMesh>().GetComponent<MeshCollider>();
			noBuildMeshCollider = GetComponentInChildren<NoBuildMesh>().GetComponent<MeshCollider>();
			
			BoxCollider[] buildAreaColliders = GetComponents<BoxCollider>();
			foreach(BoxCollider col in buildAreaColliders) {
				AreaMarker marker;
				marker = new AreaMarker();
				marker.col = col;
				// Weight is the collider's local x*z footprint, so larger markers are chosen
				// proportionally more often.
				marker.size = col.size.x * col.size.z;

				areaMarkers.Add(marker);

				fullAreaSize += marker.size;
			}
		}

		public Vector3 GetIslandMeshPoint(Ray ray) {
			RaycastHit hit;
			if (islandMeshCollider.Raycast(ray, out hit, float.PositiveInfinity)) {
				return hit.point;
			} else {
				// A miss returns the origin, which callers cannot tell apart from a real hit
				// there.
				return Vector3.zero;
			}
		}

		public Vector3 GetIslandMeshPoint(Vector3 point) {
			// The ray starts at height 1000, so point.y is ignored and the result is the island
			// surface under point.x and point.z.
			Ray r = new Ray(new Vector3(point.x, 1000, point.z), Vector3.down);
			return GetIslandMeshPoint(r);
		}

		public Vector3 GetRandomPositionNoHit(float radius) {

			// Each attempt calls GetRandomPosition, which may itself take up to 100 samples.
			for (int i = 0; i < 100; i++) {
				Vector3 pos = GetRandomPosition();
				if (IsPositionNoHit(pos, radius))
					return pos;
			}

			Debug.LogError("Did not find a FREE position on the ActivityArea with 100 trys.");
			return Vector3.zero;
		}

		public bool IsPositionNoHit(Vector3 pos, float radius) {
			// The sweep starts 100 above pos and goes down with no length limit; hits on colliders
			// of any other kind, such as the ground, do not block.
			Ray r = new Ray(pos + new Vector3(0, 100, 0), Vector3.down);
			RaycastHit[] hits = Physics.SphereCastAll(r, radius, float.MaxValue);

			for (int i = 0; i < hits.Length; i++) {
				if (hits[i].collider.gameObject.GetComponent<BuildSlot>() != null)
					return false;

				if (hits[i].collider.gameObject.GetComponent<NoBuildMesh>() != null)
					return false;

				if (hits[i].collider.gameObject.GetComponent<Decoration>() != null)
					return false;

				if (hits[i].collider.gameObject.transform.parent != null) {
					if (hits[i].collider.gameObject.transform.parent.GetComponent<Obstacle>() != null)
						return false;

					if (hits[i].collider.gameObject.transform.parent.GetComponent<BuildSlot>() != null)
						return false;
				}
			}

			return true;
		}

		public bool IsPositionInsideActivityArea(Vector3 pos) {
			// pos is a struct copy, so raising it to 1000 for the ray does not change the caller's
			// value.
			pos.y = 1000;
			RaycastHit hit;

			if (islandMeshCollider.Raycast(new Ray(pos, Vector3.down), out hit, float.PositiveInfinity) == false)
				return false;

			if (noBuildMeshCollider.Raycast(new Ray(pos, Vector3.down), out hit, float.PositiveInfinity))
				return false;

			return true;
		}

		/// <summary>
		/// Gets a free position within the Island. BoxColliders of the Island are treated as markers
		/// to define Areas on it. The Island collider is used to check for intersections. The vertical height
		/// of the points are taken from the Collider.
		/// </summary>
		/// <returns>The random position.</returns>
		public Vector3 GetRandomPosition() {
			RaycastHit hit;
			RaycastHit noBuildHit;
			int insideIndex = 0;

			// The slot colliders are collected on the first call and then cached, so slots added
			// to the Island later are not included; slots with no BoxCollider are skipped.
			if(buildSlotColliders == null) {
				Island island = FindObjectOfType<Island>();
				BuildSlot[] buildSlots = island.GetAllBuildSlot();
				buildSlotColliders = new List<BoxCollider>(buildSlots.Length);
				for(int i = 0; i < buildSlots.Length; i++) {
				    BoxCollider col = buildSlots[i].GetComponent<BoxCollider>();
					if( col != null) {
						buildSlotColliders.Add(col);
					}
					else {
						Debug.Log("No box collider found");
					}
				}
			}
			
			// Every sample counts toward the 100 tries; one inside a slot collider is not used.
			while (insideIndex < 100) {
				Vector3 randPos = GetRandomPositionInMarker();
				++insideIndex;
				bool insideSlot = false;

				for (int max = buildSlotColliders.Count, i=0; i < max; i++) {
					if (buildSlotColliders[i].bounds.Contains(randPos)) {
						insideSlot = true;
					}
				}
				if (insideSlot)
					continue;

				if (islandMeshCollider.Raycast(new Ray(randPos, Vector3.down), out hit, float.PositiveInfinity) == false)
					continue;

				if (noBuildMeshCollider.Raycast(new Ray(randPos, Vector3.down), out noBuildHit, float.PositiveInfinity))
					continue;

				// hit here is the island hit; the no-build raycast writes its own.
				return hit.point;
			}

			Debug.LogError("Did not find a position on the ActivityArea with 100 trys. \n Collider: " + islandMeshCollider.name);
			return Vector3.zero;
		}

		private Vector3 GetRandomPositionInMarker() {
			// Weighted pick: with markers of size 10 and 30 and Random.value 0.5, area is 20; the
			// running total 10 is below 20, and 40 reaches it, so the second marker is used. With
			// no markers, the origin is returned.
			float area = Random.value * fullAreaSize;
			float currentSize = 0;

			foreach (AreaMarker marker in areaMarkers) {
				currentSize += marker.size;
				if (currentSize >= area) {
					return marker.GetRandomPosition();
				}
			}

			return Vector3.zero;
		}
	}

	/// <summary>
	/// A box collider used as a sampling region, paired with its cached footprint weight.
	/// </summary>
	internal struct AreaMarker {
		public Collider col;
		public float size;

		public Vector3 GetRandomPosition () {
			Vector3 startPos = col.bounds.size;
			startPos.x *= Random.value;
			// y becomes bounds.min.y + 1000, high above the island, so the downward rays in
			// GetRandomPosition start above the terrain.
			startPos.y = 1000;
			startPos.z *= Random.value;
			return col.bounds.min + startPos;
		}
	}
}
