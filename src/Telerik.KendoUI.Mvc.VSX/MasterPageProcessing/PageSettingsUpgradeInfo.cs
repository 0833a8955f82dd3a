/*
 * Page settings that also carry a previous skin value.
 */
using Telerik.VSX.DistributionListing.Serialization;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing
{
    public class PageSettingsUpgradeInfo : PageSettings
    {
        public Skin PreviousSkin { get; set; }      
    }
}
