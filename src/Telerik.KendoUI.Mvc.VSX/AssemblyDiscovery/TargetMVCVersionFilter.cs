/*
 * Drops every distribution whose version revision, integer-divided by 100, differs from the
 * target's numeric enum value; for example, revision 545 gives 5 and is kept only when that value
 * is 5.
 */
using System.Collections.Generic;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery
{
    internal class TargetMVCVersionFilter : DistributionFilterBase
    {
        private TargetMvcVersion mvcVersion;

        public TargetMVCVersionFilter(TargetMvcVersion mvcVersion)
        {
            this.mvcVersion = mvcVersion;
        }
        
        public override bool ShouldRemoveItem(IList<DistributionToken> distributions, int itemIndex)
        {
            var distToken = distributions[itemIndex];
            var targetMvcVersionForDistToken = distToken.Version.Revision / 100;
            return targetMvcVersionForDistToken != (int) mvcVersion;
        }
    }
}
