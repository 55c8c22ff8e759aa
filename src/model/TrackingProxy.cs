/*
 * Offers tracking calls for plain, timed and parameterised events. Every method body is empty, so
 * the calls return without effect and their arguments are ignored.
 */
using model.vo.legomodel;
using PureMVC.Patterns;
using System.Collections.Generic;

namespace model
{
        public class TrackingProxy : Proxy
        {
                public new const string NAME = "TrackingProxy";
                public TrackingProxy() : base("TrackingProxy")
                {
                }

                public void TrackEvent(string name, bool timed = false)
                {
                }

                public void TrackEvent(string name, Dictionary<string, string> parameters)
                {
                }

                public void EndTimedEvent(string name)
                {
                }

        }
}
