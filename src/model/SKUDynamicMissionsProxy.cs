/*
 * Builds a list of SKU mission entries from XML, each holding just the SKU id read from a
 * "sku-mission" element. Create discards previous entries, so each call replaces the whole list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using PureMVC.Patterns;
namespace model
{
        public class SKUDynamicMissionsProxy : Proxy
        {
                public new const string NAME = "SKUDynamicMissionsProxy";
                private List<SKUDynamicMission> _entries;

                public SKUDynamicMissionsProxy()
                        : base(NAME)
                {
                        this._entries = new List<SKUDynamicMission>();
                }

                public void Create(XElement element)
                {
                        _entries.Clear();
                        // Descendants matches at any depth below the given element, not only
                        // direct children.
                        IEnumerable<XElement> skuMissionsElements = element.Descendants("sku-mission");
                        foreach (XElement skuMissionElement in skuMissionsElements)
                        {
                                SKUDynamicMission sku = new SKUDynamicMission();

                                // A missing "sku-id" attribute makes Attribute return null, and
                                // this line then throws NullReferenceException.
                                sku.SKUId = skuMissionElement.Attribute("sku-id").Value;


                                this._entries.Add(sku);
                        }
                }

                public List<SKUDynamicMission> GetEntries()
                {
                        return this._entries;
                }
        }

        public class SKUDynamicMission
        {
                public string SKUId { get; set; }
        }
}
