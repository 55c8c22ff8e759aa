/*
 * Describes one input event: its type, the screen position, several drag deltas and a zoom delta.
 */
namespace model.vo
{
    using UnityEngine;

    public class InputVO
    {
        public InputVO()
        {
        }

        public enum INPUT_TYPE
        {
            CLICK,
            DRAG,
            ZOOM,
            HOLD,
            DOWN
        }

        public INPUT_TYPE type { get; set; }

        public Vector2 posititon { get; set; }

        public Vector2 totalDelta { get; set; }

        /// <summary>
        /// delta, totalDelta and relativeDelta are separate values, each filled in by whoever
        /// creates the event.
        /// </summary>
        public Vector2 delta { get; set; }

        public Vector2 relativeDelta { get; set; }

        public float zoomDelta { get; set; }

        /// <summary>
        /// Press and release flags, separate from the event type.
        /// </summary>
        public bool onDown { get; set; }

        public bool onUp { get; set; }
    }
}
