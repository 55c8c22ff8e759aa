using UnityEngine;

public class ModelEnum
{
	public enum CATEGORY { VEHICLE, BUILDING, CREATURE, MICROBUILD, NONE }

	/// <summary>
	/// A null category throws on ToUpper. ToUpper uses the current culture, and unrecognised names
	/// map to NONE.
	/// </summary>
	public static CATEGORY ParseCategory (string category)
	{
		switch (category.ToUpper())
		{
			case "VEHICLE": return CATEGORY.VEHICLE;
			case "BUILDING": return CATEGORY.BUILDING;
			case "CREATURE": return CATEGORY.CREATURE;
			case "MICROBUILD": return CATEGORY.MICROBUILD;
			default : return CATEGORY.NONE;
		}
	}
}
