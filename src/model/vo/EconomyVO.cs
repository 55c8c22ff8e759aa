/*
 * Holds a brick total before and after a change.
 */
namespace model.vo
{
    public class EconomyVO
    {
        public EconomyVO()
        {
        }

        public int brickAmountBefore { get; set; }

        public int brickAmountNow { get; set; }
    }
}
