/*
 * Maps each obstacle kind to the single model id that can clear it, and back again, using two
 * switch lookups that return string.Empty for anything they do not recognise, including null.
 */
using UnityEngine;
using System.Collections.Generic;
using model.vo.state;

public class ObstacleEnum
{
	public const string GRASS = "Grass";
	public const string RUBBLE = "Rubble";
	public const string ROCK = "Rock";
	public static List<string> ALL_OBSTACLES = new List<string>{GRASS, RUBBLE, ROCK};
	public static List<string> MODEL_REQUIRED = new List<string>(){"31021_Bunny","31014_PowerDigger","31008_Mech"};

	/// <summary>
	/// Inverse of GetModelRequired, so "31008_Mech" gives "Rock"; the match is case-sensitive,
	/// unlike ModelEnum.ParseCategory.
	/// </summary>
	public static string GetObstacleCanClear (string modelId)
	{
		switch (modelId)
		{
			case "31021_Bunny": return GRASS;
			case "31014_PowerDigger": return RUBBLE;
			case "31008_Mech": return ROCK;
			default: return string.Empty ;
		}

	}

	public static string GetModelRequired (string obstacleId)
	{
		switch (obstacleId)
		{
			case GRASS: return "31021_Bunny";
			case RUBBLE: return "31014_PowerDigger";
			case ROCK: return "31008_Mech";
			default: return string.Empty;
		}
	}
}
