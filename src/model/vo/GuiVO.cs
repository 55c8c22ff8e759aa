/*
 * Carries a GUI action: GUI_TYPE says which action, and the remaining properties hold the ids and
 * amount it needs.
 */
namespace model.vo
{
    using System.Collections.Generic;

    public class GuiVO
    {
        public GuiVO()
        {
        }

        public enum GUI_TYPE
        {
            PLACE_MICRO_BUILD,
            BUILD_MICRO_BUILD,
            REMOVE_MICRO_BUILD,
            BUILD,
            SELECT_BUILDSLOT,
            CLEAR,
            CLEAR_OBSTACLE,
            CLEAR_OBSTACLE_ACCEPT,
            BACK,
            START_MOVE,
            REPAIR,
            ROTATE,
            CONTINUE
        }

        public GUI_TYPE type { get; set; }

        public string legoModelId { get; set; }

        public string buildSlotId { get; set; }

        /// <summary>
        /// A list of slot ids, held apart from the single buildSlotId; either can be set without
        /// the other.
        /// </summary>
        public List<string> buildSlotIds { get; set; }

        public string microbuildId { get; set; }

        public string obstacleId { get; set; }

        /// <summary>
        /// A float amount whose meaning depends on the action type.
        /// </summary>
        public float amount { get; set; }

        /// <summary>
        /// Marks whether the build belongs to a mission.
        /// </summary>
        public bool isMissionBuild { get; set; }
    }
}
