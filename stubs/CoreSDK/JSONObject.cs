// Stand-in for the SDK's JSONObject (read-only: child by key, str); System.Text.Json parses.
using System.Collections.Generic;
using System.Text.Json;

namespace LEGO
{
	public class JSONObject
	{
		// The value of a string; the JSON text of anything else.
		public string str;

		private Dictionary<string, JSONObject> fields = new Dictionary<string, JSONObject>();

		internal JSONObject(string json)
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				Read(document.RootElement);
			}
		}

		private JSONObject(JsonElement element)
		{
			Read(element);
		}

		// The child with that key, or null.
		public JSONObject this[string key]
		{
			get
			{
				JSONObject child;
				fields.TryGetValue(key, out child);
				return child;
			}
		}

		private void Read(JsonElement element)
		{
			str = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
			if (element.ValueKind != JsonValueKind.Object) return;
			foreach (JsonProperty property in element.EnumerateObject())
			{
				fields[property.Name] = new JSONObject(property.Value);
			}
		}
	}
}
