using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using model.vo.state;
using System.Linq;

namespace model.vo.island
{
	/// <summary>
	/// A decoration read from level XML with its ordered part ids and lock state.
	/// </summary>
	public class DecorationData 
	{
		private XElement data;

		public DecorationData(XElement data) 
		{
			this.data = data;
			id 			   = data.AttributeValueOrDefault("id");
			parts = new List<string>();

			// Parts are ordered by their index as a number, so "2" comes before "10".
			var partsList = data.Descendants("part").OrderBy(p => int.Parse(p.AttributeValueOrDefault("index", "0")));

			foreach (XElement part in partsList) {
				parts.Add(part.AttributeValueOrDefault("id"));
			}

			isLocked = true;
		}

		// Create a state to be serialized or restore a previous state
		//---------------------------------------------------------------
		public DecorationState GetState ()
		{
			return new DecorationState () { 
				id = id, 
				isLocked = isLocked
			};
		}
		
		/// <summary>
		/// Only the lock state is restored; the id and parts always come from the XML.
		/// </summary>
		public void SetState (DecorationState state)
		{
			isLocked = state.isLocked;
		}
		
		public string id 
		{
			get;
			set;
		}
		
		public bool HasParts()
		{
			return parts.Count > 0;
		}

		public List<string> parts
		{
			get; set;
		}
		
		public bool isLocked 
		{
			get;
			set;
		}
	}
}
