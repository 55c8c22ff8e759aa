/*
 * Defines the kinds of island goal and turns their text names into enum values; matching is exact
 * and case-sensitive, so only these upper-case spellings are recognised.
 */
using UnityEngine;

public class GoalEnum 
{
	public enum GOALTYPE 
	{
		BUILD = 0,
		MICROBUILDS,
		CLEAR,
		REPAIR,
		NONE,
		REBUILD,
		REBUILD_SKU,
		CELEBRATION
	}

	public static GOALTYPE ParseGoalType(string type) {
        switch (type)
        {
            case "BUILD":
                return GOALTYPE.BUILD;
            case "MICROBUILDS":
				return GOALTYPE.MICROBUILDS;
            case "CLEAR":
                return GOALTYPE.CLEAR;
            case "REPAIR":
                return GOALTYPE.REPAIR;
			case "REBUILD":
				return GOALTYPE.REBUILD;
			case "REBUILD_SKU":
				return GOALTYPE.REBUILD_SKU;
			case "CELEBRATION":
				return GOALTYPE.CELEBRATION;
            // Any string not matched above, including null or a lower-case spelling, falls through
            // to NONE rather than throwing.
            case "NONE":
            default:
                return GOALTYPE.NONE;
        }
    }
}
