/// <summary>
/// The mission reward types and their parsing from text.
/// </summary>
public class RewardEnum
{
	/// <summary>
	/// BRICKS is the zero value, the type of a reward that names nothing but bricks.
	/// </summary>
	public enum REWARDTYPE
	{
		BRICKS = 0,
		BLUEPRINT,
		ISLAND,
		DECORATION,
		AUTOBUILD,
		SLOT,
		EXIT,
		OBSTACLE,
		SKU
	}

	/// <summary>
	/// Matching ignores letter case; an unknown string, including null, gives BRICKS.
	/// </summary>
	public static REWARDTYPE ParseRewardType(string type)
	{
		switch (type == null ? string.Empty : type.ToUpperInvariant())
		{
			case "BLUEPRINT": return REWARDTYPE.BLUEPRINT;
			case "ISLAND": return REWARDTYPE.ISLAND;
			case "DECORATION": return REWARDTYPE.DECORATION;
			case "AUTOBUILD": return REWARDTYPE.AUTOBUILD;
			case "SLOT": return REWARDTYPE.SLOT;
			case "EXIT": return REWARDTYPE.EXIT;
			case "OBSTACLE": return REWARDTYPE.OBSTACLE;
			case "SKU": return REWARDTYPE.SKU;
			case "BRICKS":
			default: return REWARDTYPE.BRICKS;
		}
	}
}
