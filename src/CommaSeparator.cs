using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Splits comma lists as written in the data, e.g. "a, b,c" gives a, b and c. The only
/// declaration of the AsStringArray extension on string.
/// </summary>
public static class CommaSeparator
{
	/// <summary>
	/// Entries are trimmed and empty ones dropped, so "" and null give an empty array.
	/// </summary>
	public static string[] AsStringArray(this string list)
	{
		if (string.IsNullOrEmpty(list))
		{
			return new string[0];
		}
		return list.Split(',').Select(s => s.Trim()).Where(s => s != string.Empty).ToArray();
	}

	public static List<string> AsStringList(string list)
	{
		return AsStringArray(list).ToList();
	}
}
