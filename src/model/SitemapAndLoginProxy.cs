/*
 * Loads the sitemap XML from Resources and hands its sections to the other model proxies. The
 * whole document goes to navigation, and the first "models" and "microbuild-mission" elements go
 * to the model proxy. The first "sku-missions" element goes to SKUDynamicMissionsProxy, the first
 * "world" element goes to WorldProxy, and the brick count is reset to 0. ResetGameState repeats
 * this from the document already in memory, so LoadSitemapData must run first.
 */
using PureMVC.Patterns;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
namespace model
{
        public class SitemapAndLoginProxy : Proxy
        {
                public new const string NAME = "SitemapAndLoginProxy";
                private XDocument mainSiteMap;
                public SitemapAndLoginProxy() : base("SitemapAndLoginProxy")
                {
                }

                public XDocument GetSitemap()
                {
                        return this.mainSiteMap;
                }

                public void LoadSitemapData()
                {
                        TextAsset xml_file = Resources.Load("Data/Sitemap/sitemap") as TextAsset;
                        mainSiteMap = XDocument.Parse(xml_file.ToString());
                        HandleInitialLoadComplete();
                }

                private void HandleInitialLoadComplete()
                {
                        NavigationProxy navigationProxy = Facade.RetrieveProxy<NavigationProxy>("NavigationProxy");
                        navigationProxy.SetNavigationData(mainSiteMap);

                        LegoModelProxy legoModelProxy = Facade.RetrieveProxy<LegoModelProxy>("LegoModelProxy");
                        SKUDynamicMissionsProxy skuDynamicMissionsProxy = Facade.RetrieveProxy<SKUDynamicMissionsProxy>("SKUDynamicMissionsProxy");

                        // First takes the earliest match in document order and throws
                        // InvalidOperationException when the sitemap has none; the same holds for
                        // the later sections.
                        IEnumerable<XElement> models = mainSiteMap.Descendants("models");
                        if (models is IEnumerable<XElement>)
                        {
                                legoModelProxy.SetModelSettings(models.First());
                        }
                        else
                        {
                                Debug.LogError("ERROR!.... ModelSettings from inital load is invalid " + mainSiteMap.ToString());
                        }

                        IEnumerable<XElement> brickpacks = mainSiteMap.Descendants("microbuild-mission");
                        if (brickpacks is IEnumerable<XElement>)
                        {
                                legoModelProxy.SetMicrobuildMission(brickpacks.First());
                        }
                        else
                        {
                                Debug.LogError("ERROR!.... brickpagackes from inital load is invalid " + mainSiteMap.ToString());
                        }

                        XElement skuMissions = mainSiteMap.Descendants("sku-missions").First();
                        // Create clears the mission list first, so a reset rebuilds it instead of
                        // appending to it.
                        skuDynamicMissionsProxy.Create(skuMissions);

                        EconomyProxy economy = Facade.RetrieveProxy<EconomyProxy>();
                        // Bricks return to 0 on both the initial load and a reset; a loaded save
                        // sets its own count through SaveLoadProxy.
                        economy.SetBricks(0);

                        WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>("WorldProxy");
                        worldProxy.SetWorldData(mainSiteMap.Descendants("world").First());
                }

                public void ResetGameState()
                {
                        HandleInitialLoadComplete();
                }
        }
}
