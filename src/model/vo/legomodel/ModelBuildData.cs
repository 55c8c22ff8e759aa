using System.Collections.Generic;
using System.Linq;
using model.vo.camera;

namespace model.vo.legomodel
{
	/// <summary>
	/// How a model is built: its modules and bricks, the camera rail around it and the order in
	/// which modules break. Read by model.parsers.ModelBuildDataParser.
	/// </summary>
	public class ModelBuildData
	{
		public ModelBuildData()
		{
			id = string.Empty;
			modules = new ModuleData[0];
			camera = new CameraData() { path = new UnityEngine.Vector3[0], lookPath = new UnityEngine.Vector3[0] };
			repairOrder = new List<string>();
			brickDesignIds = new List<string>();
			materialIds = new List<string>();
		}

		public string id { get; set; }

		public ModuleData[] modules { get; set; }

		/// <summary>
		/// Camera rail and look-at points, relative to the model root.
		/// </summary>
		public CameraData camera { get; set; }

		/// <summary>
		/// Module ids in the order they break; the first ones break first. Empty means the
		/// draggable modules from the last one back.
		/// </summary>
		public List<string> repairOrder { get; set; }

		/// <summary>
		/// The distinct brick designs of the model, for loading their prefabs.
		/// </summary>
		public List<string> brickDesignIds { get; set; }

		/// <summary>
		/// The distinct materials of the model.
		/// </summary>
		public List<string> materialIds { get; set; }

		/// <summary>
		/// The modules to rebuild when count modules are broken; never more than there are.
		/// </summary>
		public List<string> GetModuleRepairOrder(int count)
		{
			List<string> order = repairOrder.Count > 0
				? repairOrder
				: modules.Where(m => !m.buildLocked).Select(m => m.id).Reverse().ToList();
			return order.Take(count).ToList();
		}

		/// <summary>
		/// Null for an unknown id.
		/// </summary>
		public ModuleData GetModule(string moduleId)
		{
			return modules.FirstOrDefault(m => m.id == moduleId);
		}

		/// <summary>
		/// Brick ids are unique model-wide; null for an unknown id.
		/// </summary>
		public BrickData GetBrick(string brickId)
		{
			return modules.SelectMany(m => m.bricks).FirstOrDefault(b => b.id == brickId);
		}
	}
}
