/*
 * Holds module totals: how many modules exist and how many are correctly placed.
 */
namespace model.vo
{
    public class BuildModeVO
    {
        public BuildModeVO()
        {
        }

        public int modulesTotal { get; set; }

        public int modulesPlacedCorrect { get; set; }
    }
}
