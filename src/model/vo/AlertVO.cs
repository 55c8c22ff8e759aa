/*
 * Carries a single alert message string, set through the constructor.
 */
namespace model.vo
{
    class AlertVO
    {
        public AlertVO(string msg)
        {
            message = msg;
        }

        public string message { get; set; }
    }
}
