/*
 * Pairs a model type with the build slot it targets.
 */
namespace model.vo
{
    internal class BuildActionVO
    {
        public BuildActionVO()
        {
        }

        public string modelType { get; set; }

        public string buildSlotId { get; set; }
    }
}
