/*
 * Extension methods that send Hashtable and string-dictionary encoding, and string decoding,
 * through MiniJSON.
 */
using System.Collections;
using System.Collections.Generic;

namespace Cape.Builder.Json
{
	public static class MiniJsonExtensions
	{
		public static string toJson(this Hashtable obj)
		{
			return MiniJSON.jsonEncode(obj);
		}

		public static string toJson(this Dictionary<string, string> obj)
		{
			return MiniJSON.jsonEncode(obj);
		}

		/// <summary>
		/// The as-cast gives null whenever decoding does not yield an ArrayList, for example when
		/// the JSON text is an object.
		/// </summary>
		public static ArrayList arrayListFromJson(this string json)
		{
			return MiniJSON.jsonDecode(json) as ArrayList;
		}

		public static Hashtable hashtableFromJson(this string json)
		{
			return MiniJSON.jsonDecode(json) as Hashtable;
		}
	}
}
