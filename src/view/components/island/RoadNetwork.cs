using System.Collections.Generic;
using UnityEngine;

namespace view.components.island {
	/// <summary>
	/// A road (or air route) graph made of the WayPoint children below it. Vehicles ask it for
	/// the shortest way between two waypoints, following each waypoint's connections.
	/// </summary>
	public class RoadNetwork : MonoBehaviour {
		public string id;

		public WayPoint GetClosestWayPoint(Vector3 worldPos) {
			WayPoint closest = null;
			float best = float.MaxValue;
			foreach (WayPoint w in GetComponentsInChildren<WayPoint>()) {
				float d = (w.transform.position - worldPos).sqrMagnitude;
				if (d < best) {
					best = d;
					closest = w;
				}
			}
			return closest;
		}

		/// <summary>
		/// Shortest route by length (Dijkstra over connectedWaypoints). The result leaves out the
		/// start waypoint and ends with the target; it is empty when both are the same or no
		/// route exists. With checkPhysics a connection whose straight line hits a collider is
		/// not used.
		/// </summary>
		public IEnumerable<WayPoint> FindRoute(string fromWayPointId, string toWayPointId, bool checkPhysics) {
			Dictionary<string, WayPoint> points = new Dictionary<string, WayPoint>();
			foreach (WayPoint w in GetComponentsInChildren<WayPoint>()) {
				points[w.id] = w;
			}
			List<WayPoint> route = new List<WayPoint>();
			if (!points.ContainsKey(fromWayPointId) || !points.ContainsKey(toWayPointId)) {
				Debug.LogWarning("RoadNetwork " + id + ": no waypoint " + fromWayPointId + " or " + toWayPointId);
				return route;
			}

			Dictionary<string, float> dist = new Dictionary<string, float>();
			Dictionary<string, WayPoint> previous = new Dictionary<string, WayPoint>();
			List<WayPoint> open = new List<WayPoint>();
			HashSet<string> done = new HashSet<string>();
			dist[fromWayPointId] = 0f;
			open.Add(points[fromWayPointId]);

			while (open.Count > 0) {
				WayPoint current = open[0];
				foreach (WayPoint w in open) {
					if (dist[w.id] < dist[current.id])
						current = w;
				}
				open.Remove(current);
				if (current.id == toWayPointId)
					break;
				done.Add(current.id);
				if (current.connectedWaypoints == null)
					continue;

				foreach (WayPoint next in current.connectedWaypoints) {
					if (next == null || done.Contains(next.id))
						continue;
					Vector3 from = current.transform.position;
					Vector3 to = next.transform.position;
					RaycastHit hit;
					if (checkPhysics && Physics.Raycast(from, to - from, out hit, Vector3.Distance(from, to), ~0))
						continue;
					float d = dist[current.id] + Vector3.Distance(from, to);
					if (!dist.ContainsKey(next.id) || d < dist[next.id]) {
						dist[next.id] = d;
						previous[next.id] = current;
						if (!open.Contains(next))
							open.Add(next);
					}
				}
			}

			if (fromWayPointId != toWayPointId && !previous.ContainsKey(toWayPointId)) {
				Debug.LogWarning("RoadNetwork " + id + ": no route from " + fromWayPointId + " to " + toWayPointId);
				return route;
			}
			for (WayPoint at = points[toWayPointId]; at.id != fromWayPointId; at = previous[at.id]) {
				route.Insert(0, at);
			}
			return route;
		}
	}
}
