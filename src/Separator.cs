using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Writes lists, vectors and rotations as comma separated text and reads them back. Numbers use
/// the invariant culture, so a saved value reads back the same on any machine.
/// </summary>
public static class Separator
{
	public static string Separate(List<string> list)
	{
		return string.Join(",", list);
	}

	public static string Separate(Vector3 v)
	{
		return Join(v.x, v.y, v.z);
	}

	public static string Separate(Quaternion q)
	{
		return Join(q.x, q.y, q.z, q.w);
	}

	public static List<string> AsList(string text)
	{
		return CommaSeparator.AsStringList(text);
	}

	/// <summary>
	/// "" and null give an empty array.
	/// </summary>
	public static string[] AsStringArray(string text)
	{
		return CommaSeparator.AsStringArray(text);
	}

	/// <summary>
	/// "x,y,z"; an empty text gives Vector3.zero.
	/// </summary>
	public static Vector3 AsVector3(string text)
	{
		float[] n = AsNumbers(text, 3);
		return new Vector3(n[0], n[1], n[2]);
	}

	/// <summary>
	/// "x,y,z,w"; an empty text gives the all-zero quaternion, as "0,0,0,0" does.
	/// </summary>
	public static Quaternion AsQuaternion(string text)
	{
		float[] n = AsNumbers(text, 4);
		return new Quaternion(n[0], n[1], n[2], n[3]);
	}

	private static string Join(params float[] numbers)
	{
		return string.Join(",", numbers.Select(n => n.ToString(CultureInfo.InvariantCulture)));
	}

	// Missing numbers are 0; a number that does not parse throws.
	private static float[] AsNumbers(string text, int count)
	{
		float[] numbers = new float[count];
		string[] parts = AsStringArray(text);
		for (int i = 0; i < count && i < parts.Length; i++)
		{
			numbers[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
		}
		return numbers;
	}
}
