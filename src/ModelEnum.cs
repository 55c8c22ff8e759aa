using UnityEngine;

public class ModelEnum
{
	public enum CATEGORY { VEHICLE, BUILDING, CREATURE, MICROBUILD, NONE }

	/// <summary>
	/// A null category throws on ToUpperInvariant. Unrecognised names map to NONE.
	/// </summary>
	public static CATEGORY ParseCategory (string category)
	{
		switch (category.ToUpperInvariant())
		{
			case "VEHICLE": return CATEGORY.VEHICLE;
			case "BUILDING": return CATEGORY.BUILDING;
			case "CREATURE": return CATEGORY.CREATURE;
			case "MICROBUILD": return CATEGORY.MICROBUILD;
			default : return CATEGORY.NONE;
		}
	}
}
