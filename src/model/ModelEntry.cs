using System.Xml.Linq;

namespace model
{
	/// <summary>
	/// An entry defined by an XML node, whose attributes are read on demand.
	/// </summary>
	public class ModelEntry
	{
		public XElement Node { get; set; }

		/// <summary>
		/// The node's "id" attribute.
		/// </summary>
		public string Id
		{
			get { return GetAttrValue("id"); }
		}

		/// <summary>
		/// An empty string when the attribute is missing.
		/// </summary>
		public string GetAttrValue(string name)
		{
			return Node.AttributeValueOrDefault(name);
		}
	}
}
