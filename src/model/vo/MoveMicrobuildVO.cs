/*
 * Holds microbuild data and the last position during a move.
 */
namespace model.vo
{
    using UnityEngine;

    public class MoveMicrobuildVO
    {
        public MoveMicrobuildVO()
        {
        }

        public model.vo.island.MicrobuildData microBuildData { get; set; }

        /// <summary>
        /// A public field, not a property, unlike the other members.
        /// </summary>
        public Vector3 lastPosition;
    }
}
