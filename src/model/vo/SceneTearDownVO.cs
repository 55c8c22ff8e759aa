/*
 * Carries the id of a scene being torn down.
 */
namespace model.vo
{
    public class SceneTearDownVO
    {
        public SceneTearDownVO()
        {
        }

        public string sceneId { get; set; }
    }
}
