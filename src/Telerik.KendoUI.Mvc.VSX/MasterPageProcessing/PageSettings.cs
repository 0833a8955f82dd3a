/*
 * Holds the three page options read from a master page, and can merge several of them into one.
 */
using System.Collections.Generic;
using Telerik.VSX.DistributionListing.Serialization;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing
{
    public class PageSettings
    {
        public PageSettings()
        {
        }

        public PageSettings(IEnumerable<PageSettings> settingsList)
            : this()
        {
            foreach (var item in settingsList)
            {
                // The first non-null skin in enumeration order wins and later skins are ignored.
                // Both flags are ORed, so a single true input makes the merged flag true.
                if (Skin == null)
                {
                    Skin = item.Skin;
                }

                UseCdnSupport |= item.UseCdnSupport;
                RenderRtl |= item.RenderRtl;
            }
        }

        public bool UseCdnSupport { get; set; }

        public bool RenderRtl { get; set; }

        public Skin Skin { get; set; }
    }
}
