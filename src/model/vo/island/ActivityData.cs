/*
 * Reads an activity from an XML element and indexes its routes by id. Routes can be fetched by id,
 * listed, or picked at random for a vehicle class. Destinations are not read from the XML and must
 * be assigned before currentDestination is used.
 */
namespace model.vo.island
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    public class ActivityData
    {
        private XElement data;

        private Dictionary<string, RouteData> routes;

        public ActivityData(XElement data)
        {
            this.data = data;
            // The id attribute is required; Attribute returns null when it is missing, and reading
            // Value from null throws.
            id = data.Attribute("id").Value;
            reward = int.Parse(data.AttributeValueOrDefault("reward", "0"));
            type = ActivityEnum.ParseType(data.AttributeValueOrDefault("type", string.Empty));

            // Each route child becomes a RouteData keyed by its id. ToDictionary throws if two
            // routes share an id.
            routes = (from b in data.Descendants("route")
                      select new RouteData(b)).ToDictionary(d => d.id, d => d);
        }

        public string id { get; set; }

        public int reward { get; set; }

        public ActivityEnum.TYPE type { get; set; }

        public List<RouteData> GetAllRoutes()
        {
            // Returns a new list on each call, so changing that list leaves the stored routes
            // untouched.
            return routes.Values.ToList();
        }

        public RouteData GetRoute(string id)
        {
            // Indexing throws KeyNotFoundException for an unknown id.
            return routes[id];
        }

        public RouteData GetRandomRoute(VehicleEnum.VEHICLE_CLASS vehicleClass)
        {
            // Keeps only the routes whose vehicle class matches, then lets RandomElement choose
            // one of them.
            return (from r in routes
                    where r.Value.vehicleClass == vehicleClass
                    select r).RandomElement().Value;
        }

        public List<DestinatinData> destinations { get; set; }

        public int currentDestinationIndex { get; set; }

        /// <summary>
        /// Indexes destinations with currentDestinationIndex, so the list must be set and the index
        /// must lie within it.
        /// </summary>
        public DestinatinData currentDestination
        {
            get { return destinations[currentDestinationIndex]; }
        }
    }
}
