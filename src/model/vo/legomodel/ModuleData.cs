using UnityEngine;

namespace model.vo.legomodel
{
	/// <summary>
	/// One module (brick group) of a model: the part the player drags into place in the builder.
	/// Poses are relative to the model root.
	/// </summary>
	public class ModuleData
	{
		public ModuleData()
		{
			id = string.Empty;
			localRotation = Quaternion.identity;
			bricks = new BrickData[0];
			buildGroupDependencies = new string[0];
		}

		public string id { get; set; }

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; }

		public BrickData[] bricks { get; set; }

		/// <summary>
		/// A locked module starts in place and cannot be dragged.
		/// </summary>
		public bool buildLocked { get; set; }

		/// <summary>
		/// Where the loose module lies when the build starts.
		/// </summary>
		public Vector3 buildStartLocalPosition { get; set; }

		/// <summary>
		/// Ids of the modules that must be placed before this one.
		/// </summary>
		public string[] buildGroupDependencies { get; set; }
	}
}
