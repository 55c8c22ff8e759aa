/*
 * Maps unlock codes to model ids, read from "unlockcode" elements and filtered by platform.
 */
using PureMVC.Patterns;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
namespace model
{
        public class UnlockCodeProxy : Proxy
        {
                public new const string NAME = "UnlockCodeProxy";
                /// <summary>
                /// Maps each code to a model id; entries accumulate across SetCodeData calls
                /// because the dictionary is never cleared.
                /// </summary>
                private Dictionary<string, string> unlockCodes = new Dictionary<string, string>();
                public UnlockCodeProxy() : base("UnlockCodeProxy")
                {
                }

                public bool HasCode(string code)
                {
                        return this.unlockCodes.ContainsKey(code);
                }

                public string GetModelId(string code)
                {
                        // Throws KeyNotFoundException for an unknown code, so call HasCode first.
                        return this.unlockCodes[code];
                }

                public void SetCodeData(XElement data)
                {
                        IEnumerable<XElement> codesCollection = data.Descendants("unlockcode");
                        foreach (XElement code in codesCollection)
                        {
                                // The first accepted entry for a code wins, and later ones are
                                // skipped with a warning. This check runs before the platform
                                // filter, so a filtered-out entry does not block a later one: "X"
                                // for "iphone" followed by "X" for "android" adds the second on
                                // Android.
                                if(this.unlockCodes.ContainsKey(code.AttributeValueOrDefault("code")))
                                {
                                        Debug.LogWarning("Error: Already has code: " + code.AttributeValueOrDefault("code"));
                                        continue;
                                }

                                List<string> platforms = CommaSeparator.AsStringList( code.AttributeValueOrDefault("platform", string.Empty) );
                                // An empty platform list means every platform; otherwise the names
                                // are matched case-sensitively against "android", "iphone" and
                                // "web" through the Config flags.
                                if(platforms.Count == 0 || (Config.isAndroid && platforms.Contains("android")) || (Config.isiPhone && platforms.Contains("iphone")) || (Config.isWebPlayer && platforms.Contains("web")) )
                                {
                                        this.unlockCodes.Add(code.AttributeValueOrDefault("code"), code.AttributeValueOrDefault("model-id"));
                                }

                        }
                }
        }
}
