/*
 * Describes a reward spawn: whether it comes from a build slot or an obstacle, its id and an
 * amount.
 */
namespace model.vo
{
    public class RewardVO
    {
        public RewardVO()
        {
        }

        public enum SPAWN_TYPE
        {
            BUILDSLOT,
            OBSTACLE
        }

        public SPAWN_TYPE type { get; set; }

        public string id { get; set; }

        public int amount { get; set; }
    }
}
