using model.vo;
using PureMVC.Patterns;
using UnityEngine;

namespace model
{
	/// <summary>
	/// Carries a build request from the island scene to the model builder and back: which model,
	/// where, whether it is a repair or a micro build, and the island camera to return to.
	/// </summary>
	public class BuildStateProxy : Proxy
	{
		public new const string NAME = "BuildStateProxy";

		private CameraPositionVO _islandCameraPosition = new CameraPositionVO();

		public BuildStateProxy() : base(NAME)
		{
			currentModelId = string.Empty;
			currentBuildSlotId = string.Empty;
			currentConnectedBuildSlotId = string.Empty;
			repairCount = -1;
		}

		public string currentModelId { get; set; }

		/// <summary>
		/// -1 for a new build, otherwise the number of broken modules to rebuild.
		/// </summary>
		public int repairCount { get; set; }

		public string currentBuildSlotId { get; set; }

		/// <summary>
		/// The slot a micro build is linked to.
		/// </summary>
		public string currentConnectedBuildSlotId { get; set; }

		public Vector3 buildWorldPosition { get; set; }

		public bool isMicroBuild { get; set; }

		/// <summary>
		/// Never null; a rail position of 0 tells the island to start at its own start offset.
		/// </summary>
		public CameraPositionVO islandCameraPosition
		{
			get { return _islandCameraPosition; }
			set { _islandCameraPosition = value != null ? value : new CameraPositionVO(); }
		}

		/// <summary>
		/// The camera's offset and direction from the build slot, for the builder's first view.
		/// </summary>
		public Vector3 buildCameraOffset { get; set; }

		public Vector3 buildCameraRotationOffset { get; set; }

		/// <summary>
		/// Forgets the island camera, e.g. when travelling to another island.
		/// </summary>
		public void ResetCameraPositionVO()
		{
			islandCameraPosition = new CameraPositionVO();
		}
	}
}
