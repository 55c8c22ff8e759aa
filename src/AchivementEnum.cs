/// <summary>
/// Maps achievement category text to ACHIVEMENT_CATEGORY values. ParseAchivementCategory matches
/// the exact, case-sensitive names only, and anything else falls back to NUM_MODEL_CATEGORY_BUILD,
/// including lowercase names and null.
/// </summary>
public class AchivementEnum
{
    public enum ACHIVEMENT_CATEGORY
    {
        NUM_MODEL_CATEGORY_BUILD,
        NUM_MODEL_BUILD,
        MODEL_SKU_BUILD,
        BRICKS_COLLECTED
    }

    public static ACHIVEMENT_CATEGORY ParseAchivementCategory(string category)
    {
        switch (category)
        {
            case "NUM_MODEL_CATEGORY_BUILD":
                return ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD;
            case "NUM_MODEL_BUILD":
                return ACHIVEMENT_CATEGORY.NUM_MODEL_BUILD;
            case "MODEL_SKU_BUILD":
                return ACHIVEMENT_CATEGORY.MODEL_SKU_BUILD;
            case "BRICKS_COLLECTED":
                return ACHIVEMENT_CATEGORY.BRICKS_COLLECTED;
            // Because of this fallback, an unrecognised string cannot be told apart from a real
            // NUM_MODEL_CATEGORY_BUILD.
            default:
                return ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD;
        }
    }
}
