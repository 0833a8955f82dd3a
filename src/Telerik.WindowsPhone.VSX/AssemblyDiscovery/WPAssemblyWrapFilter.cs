using System;
using System.Collections.Generic;
using Telerik.VSX.DistributionListing.DistributionDiscovery;

namespace Telerik.WindowsPhone.VSX.AssemblyDiscovery
{
    /// <summary>
    /// Combines a distinct-distribution filter and a target-framework filter for one fixed
    /// framework version. Filters returns the same list instance each time, built in the
    /// constructor with the distinct filter first.
    /// </summary>
    class WPAssemblyWrapFilter : CompositeFilter
    {
        List<IDistributionFilter> filters;

        public WPAssemblyWrapFilter(Version targetFramework)
        {
            this.filters = new List<IDistributionFilter>();
            this.filters.Add(new DistinctDistributionFilter());
            this.filters.Add(new WPTargetFrameworkDistributionFilter(targetFramework));
        }

        protected override System.Collections.Generic.List<IDistributionFilter> Filters
        {
            get
            {
                return this.filters;
            }
        }
    }
}
