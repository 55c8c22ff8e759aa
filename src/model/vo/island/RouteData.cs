using System.Xml.Linq;

namespace model.vo.island
{
	/// <summary>
	/// A delivery route of an activity: a vehicle class drives from one waypoint to another on a
	/// road network, keeping to one NavMesh area.
	/// </summary>
	public class RouteData
	{
		public RouteData(XElement data)
		{
			// The "id" attribute is required; a missing one throws.
			id = data.Attribute("id").Value;
			vehicleClass = VehicleEnum.ParseVehicleClass(data.AttributeValueOrDefault("vehicle-class"));
			network = data.AttributeValueOrDefault("network");
			start = data.AttributeValueOrDefault("start");
			end = data.AttributeValueOrDefault("end");
			navMeshLayerName = data.AttributeValueOrDefault("navmesh-layer", "Walkable");
		}

		public string id { get; set; }

		public VehicleEnum.VEHICLE_CLASS vehicleClass { get; set; }

		/// <summary>
		/// Id of the RoadNetwork in the island scene.
		/// </summary>
		public string network { get; set; }

		/// <summary>
		/// Waypoint ids on that network.
		/// </summary>
		public string start { get; set; }

		public string end { get; set; }

		public string navMeshLayerName { get; set; }
	}
}
