namespace model.vo.legomodel
{
	/// <summary>
	/// One model's settings from the sitemap "model" element (see LegoModelProxy.SetModelSettings).
	/// </summary>
	public class ModelGameData
	{
		public ModelGameData()
		{
			id = string.Empty;
			yieldTime = -1;
			yieldMax = -1;
			category = ModelEnum.CATEGORY.NONE;
			buildslotCategory = BuildslotEnum.CATEGORY.ANY;
			autoGive = string.Empty;
			sku = string.Empty;
			baseplateId = string.Empty;
		}

		public string id { get; set; }

		public int price { get; set; }

		public int speed { get; set; }

		/// <summary>
		/// Seconds between yields; -1 means the model never yields.
		/// </summary>
		public int yieldTime { get; set; }

		/// <summary>
		/// Bricks given per harvest; -1 means none.
		/// </summary>
		public int yieldMax { get; set; }

		public ModelEnum.CATEGORY category { get; set; }

		public BuildslotEnum.CATEGORY buildslotCategory { get; set; }

		/// <summary>
		/// Id of the model whose build gives this model for free; empty for none.
		/// </summary>
		public string autoGive { get; set; }

		/// <summary>
		/// The set (SKU) number as text; empty for a model outside any set.
		/// </summary>
		public string sku { get; set; }

		public string baseplateId { get; set; }

		public VehicleEnum.VEHICLE_CLASS vehicleClass { get; set; }

		public bool unlockable { get; set; }

		/// <summary>
		/// A model yields bricks on a timer only when it has both a yield time and an amount.
		/// </summary>
		public bool canYield
		{
			get { return yieldTime > 0 && yieldMax > 0; }
		}

		/// <summary>
		/// Vehicles earn their reward by finishing a move mission instead of on a timer.
		/// </summary>
		public bool canMove
		{
			get { return category == ModelEnum.CATEGORY.VEHICLE; }
		}
	}
}
