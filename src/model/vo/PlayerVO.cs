/*
 * Holds the list of model ids a player may use.
 */
namespace model.vo
{
    using System.Collections.Generic;

    public class PlayerVO
    {
        public PlayerVO()
        {
        }

        public List<string> allowedModels { get; set; }
    }
}
