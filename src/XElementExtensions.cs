using System.Xml.Linq;

/// <summary>
/// Attribute reading with defaults, used by every XML reader of the game.
/// </summary>
public static class XElementExtensions
{
	/// <summary>
	/// The attribute's value, or defaultValue (which may be null) when the attribute is missing.
	/// </summary>
	public static string AttributeValueOrDefault(this XElement element, string name, string defaultValue = "")
	{
		XAttribute attribute = element.Attribute(name);
		return attribute != null ? attribute.Value : defaultValue;
	}

	/// <summary>
	/// "true" or "false" in any letter case; a missing or unreadable value gives defaultValue.
	/// </summary>
	public static bool AttributeValueAsBoolean(this XElement element, string name, bool defaultValue = false)
	{
		bool value;
		if (bool.TryParse(element.AttributeValueOrDefault(name, string.Empty).Trim(), out value))
		{
			return value;
		}
		return defaultValue;
	}
}
