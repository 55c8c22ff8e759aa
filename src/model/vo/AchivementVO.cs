/*
 * Holds one achievement goal and renders it as display text. The category decides which of count,
 * id and modelCategory the text uses.
 */
namespace model.vo
{
    public class AchivementVO
    {
        /// <summary>
        /// Starts with a zero count and an empty id. modelCategory is not set here and keeps its
        /// enum's zero value.
        /// </summary>
        public AchivementVO(AchivementEnum.ACHIVEMENT_CATEGORY category)
        {
            this.category = category;
            count = 0;
            id = string.Empty;
        }

        public AchivementEnum.ACHIVEMENT_CATEGORY category { get; set; }

        public ModelEnum.CATEGORY modelCategory { get; set; }

        public int count { get; set; }

        public string id { get; set; }

        /// <summary>
        /// Builds text from the category, for example BRICKS_COLLECTED with count 500 gives
        /// "Collected 500 bricks!". The model category is printed as its enum name.
        /// </summary>
        public string ToPrettyString()
        {
            switch (category)
            {
                case AchivementEnum.ACHIVEMENT_CATEGORY.BRICKS_COLLECTED:
                    return "Collected " + count + " bricks!";
                case AchivementEnum.ACHIVEMENT_CATEGORY.MODEL_SKU_BUILD:
                    return "Build all models in SKU " + id + "!";
                case AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_BUILD:
                    return "Build " + count + " of model: " + id + "!";
                case AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD:
                    return "Build " + count + " " + modelCategory + " models!";
                default:
                    return string.Empty;
            }
        }
    }
}
