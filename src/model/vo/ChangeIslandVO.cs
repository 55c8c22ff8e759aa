/*
 * Carries the id of an island to change to.
 */
namespace model.vo
{
    public class ChangeIslandVO
    {
        public ChangeIslandVO()
        {
        }

        public string IslandId { get; set; }
    }
}
