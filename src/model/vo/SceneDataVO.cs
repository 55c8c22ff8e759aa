/*
 * Wraps an XDocument of scene data.
 */
namespace model.vo
{
    using System.Xml.Linq;
    using UnityEngine;

    class SceneDataVO
    {
        public SceneDataVO()
        {
        }

        public XDocument XMLData { get; set; }
    }
}
