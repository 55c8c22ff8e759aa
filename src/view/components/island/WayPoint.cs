/*
 * Marks a road network node; Awake turns its connection objects into a list of WayPoint
 * components, skipping null entries.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace view.components.island
{
    public class WayPoint : MonoBehaviour
    {
        public GameObject[] connections;
        public string id;
		
        public void Awake()
        {
            if (connections != null)
            {
                connectedWaypoints = connections.Where(c => c != null).Select(c => c.GetComponent<WayPoint>()).ToList();
            }
        }
        public List<WayPoint> connectedWaypoints { get; set; }

        public WayPoint GetRandomConnection()
        {
            // Picks from the raw connections array, not the filtered list, with an exclusive upper
            // bound.
            return this.connections[UnityEngine.Random.Range(0, this.connections.Length)].GetComponent<WayPoint>();
        }

    }
}
