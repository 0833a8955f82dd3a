/*
 * Builds the assembly filter chain; the MVC version filter is added only for a concrete target, so
 * None leaves just the base filters.
 */
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.AssemblyDiscovery
{
    internal class KendoUIMvcAssemblyFilterer : DistinctAssemblyWrapFilterer
    {
        public KendoUIMvcAssemblyFilterer(TargetMvcVersion mvcVersion)
        {
            if (mvcVersion != TargetMvcVersion.None)
            {
                Filters.Add(new TargetMVCVersionFilter(mvcVersion));
            }
        }
    }
}
