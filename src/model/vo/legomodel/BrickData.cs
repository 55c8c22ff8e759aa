using UnityEngine;

namespace model.vo.legomodel
{
	/// <summary>
	/// One brick of a module: its design and colour, and its assembled and loose poses relative to
	/// the module.
	/// </summary>
	public class BrickData
	{
		public BrickData()
		{
			id = string.Empty;
			designId = string.Empty;
			materialId = string.Empty;
			decoId = string.Empty;
			localRotation = Quaternion.identity;
			buildStartLocalRotation = Quaternion.identity;
		}

		/// <summary>
		/// Unique within the whole model.
		/// </summary>
		public string id { get; set; }

		/// <summary>
		/// Names the brick prefab "Bricks/&lt;designId&gt;".
		/// </summary>
		public string designId { get; set; }

		/// <summary>
		/// Names the material in the material cache.
		/// </summary>
		public string materialId { get; set; }

		/// <summary>
		/// Comma list of decoration ids, one per decoration slot; "" is none and "0" leaves a slot
		/// bare.
		/// </summary>
		public string decoId { get; set; }

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; }

		public Vector3 buildStartLocalPosition { get; set; }

		public Quaternion buildStartLocalRotation { get; set; }
	}
}
