/*
 * Describes a sound to play, by id, with loop, fade, group and volume settings.
 */
namespace model.vo
{
    using global::view.components.island;

    public class SoundVO
    {
        /// <summary>
        /// Defaults to no looping, no fade and full volume 1.0; groupId stays null until it is set.
        /// </summary>
        public SoundVO(string id)
        {
            this.id = id;
            loop = false;
            fadeTime = 0.0f;
            volume = 1.0f;
        }

        public string id { get; set; }

        public bool loop { get; set; }

        public float fadeTime { get; set; }

        public string groupId { get; set; }

        public float volume { get; set; }
    }
}
