using UnityEngine;
using System;
using System.Xml.Linq;
namespace model.vo.island
{
	/// <summary>
	/// A route stop: its index, target waypoint and wait time.
	/// </summary>
	public class DestinatinData
	{
		public DestinatinData(XElement data)
		{
			// index and target-waypoint are required; a missing attribute throws here.
			index = int.Parse(data.Attribute("index").Value);
			targetWaypoint = data.Attribute("target-waypoint").Value;
			// delay defaults to 0 and is read with "." as its decimal separator on every machine.
			delay = float.Parse(data.AttributeValueOrDefault("delay", "0"), System.Globalization.CultureInfo.InvariantCulture); 
		}
		

		public int index
		{
			get; set;
		}
		
		public string targetWaypoint 
		{
			get; set;
		}

		public float delay 
		{
			get; set;
		}
	}
}
