/*
 * Carries the id of a scene to change to.
 */
namespace model.vo
{
    public class ChangeSceneVO
    {
        public ChangeSceneVO()
        {
        }

        public string SceneId { get; set; }
    }
}
