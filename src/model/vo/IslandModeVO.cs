/*
 * Carries an island mode and the island's build slots, obstacles, microbuild slots and exits.
 * Build slots are held in an array, while the other collections are lists.
 */
namespace model.vo
{
    using System.Collections.Generic;
    using view.components.island;

    public class IslandModeVO
    {
        public IslandModeVO()
        {
        }

        public IslandEnum.MODE mode { get; set; }

        public string id { get; set; }

        public BuildSlot[] buildslots { get; set; }

        public List<Obstacle> obstacles { get; set; }

        public List<MicroBuildSlot> microbuildslots { get; set; }

        public List<IslandExit> exits { get; set; }
    }
}
