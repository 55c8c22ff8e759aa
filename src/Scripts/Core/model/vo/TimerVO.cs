/*
 * An empty value object with only a parameterless constructor.
 */
namespace Scripts.Core.model.vo
{
    public class TimerVO
    {
        public TimerVO()
        {
        }
    }
}
