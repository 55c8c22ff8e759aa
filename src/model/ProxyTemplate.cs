/*
 * A proxy with no state or behaviour; it only registers under its NAME constant.
 */
using PureMVC.Patterns;
namespace model
{
        public class ProxyTemplate : Proxy
        {
                public new const string NAME = "ProxyTemplate";
                public ProxyTemplate()
                        : base(NAME)
                {

                }
        }
}
