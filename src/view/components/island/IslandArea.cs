using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// One camera roaming area of the island. Its collider (a BoxCollider, or any collider's box)
	/// gives the region, in the area's local space, that the camera may pan over.
	/// </summary>
	public class IslandArea : MonoBehaviour {
		public string id;

		public Vector3 center {
			get { return GetComponent<Collider>().bounds.center; }
		}

		/// <summary>
		/// Only x and z count: points on the island mesh lie under or above a flat area box.
		/// </summary>
		public bool IsPointInsideArea(Vector3 worldPos) {
			Vector3 local = transform.InverseTransformPoint(worldPos);
			Bounds b = GetLocalBounds();
			return local.x >= b.min.x && local.x <= b.max.x && local.z >= b.min.z && local.z <= b.max.z;
		}

		public Vector3 GetRandomPosition() {
			Bounds b = GetLocalBounds();
			Vector3 local = new Vector3(Random.Range(b.min.x, b.max.x), b.center.y, Random.Range(b.min.z, b.max.z));
			return transform.TransformPoint(local);
		}

		/// <summary>
		/// Where the ray meets the horizontal plane through the area's centre, the plane the
		/// camera pans on; the centre itself when the ray runs parallel to it or points away.
		/// </summary>
		public Vector3 GetBasePlanePos(Ray ray) {
			Vector3 c = center;
			Plane plane = new Plane(Vector3.up, c);
			float dist;
			if (plane.Raycast(ray, out dist)) {
				return ray.GetPoint(dist);
			}
			return c;
		}

		/// <summary>
		/// Clamps a local roaming offset to the area's box on x and z; the height is kept.
		/// </summary>
		public Vector3 RestrictPosition(Vector3 localOffset) {
			Bounds b = GetLocalBounds();
			localOffset.x = Mathf.Clamp(localOffset.x, b.min.x, b.max.x);
			localOffset.z = Mathf.Clamp(localOffset.z, b.min.z, b.max.z);
			return localOffset;
		}

		Bounds GetLocalBounds() {
			BoxCollider box = GetComponent<BoxCollider>();
			if (box != null) {
				return new Bounds(box.center, box.size);
			}
			// Other colliders: their world box taken into local space (exact while the area is
			// not rotated).
			Bounds world = GetComponent<Collider>().bounds;
			Bounds local = new Bounds(transform.InverseTransformPoint(world.min), Vector3.zero);
			local.Encapsulate(transform.InverseTransformPoint(world.max));
			return local;
		}
	}
}
