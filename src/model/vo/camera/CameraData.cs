/*
 * Holds two Vector3 arrays: a path and a matching look path.
 */
namespace model.vo.camera
{
    using UnityEngine;

    public class CameraData
    {
        public CameraData()
        {
        }

        public Vector3[] path { get; set; }

        public Vector3[] lookPath { get; set; }
    }
}
