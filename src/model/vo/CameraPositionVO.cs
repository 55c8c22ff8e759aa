/*
 * Bundles a camera state with world position, rotations, rail position, zoom, roaming offset and
 * an island area. The area is held both as an id string and as an IslandArea object.
 */
namespace model.vo
{
    using UnityEngine;
    using view.components.island;

    public class CameraPositionVO
    {
        public CameraPositionVO()
        {
        }

        public CameraHolder.CAMERA_STATE state { get; set; }

        public Vector3 worldPosition { get; set; }

        public Quaternion worldRotation { get; set; }

		public Quaternion cameraWorldRotation { get; set; }

		public float railPosition { get; set; }

        public float zoomLevel { get; set; }

        public Vector3 roamingOffset { get; set; }

        /// <summary>
        /// Nothing here keeps areaId in step with area; each is set on its own.
        /// </summary>
        public string areaId { get; set; }

        public IslandArea area { get; set; }
    }
}
