using System;
using System.Collections.Generic;
using Telerik.VSX.DistributionListing.DistributionDiscovery;

namespace Telerik.WindowsPhone.VSX.AssemblyDiscovery
{
    /// <summary>
    /// Combines a target-framework filter for the given version with a latest-only assembly filter.
    /// The list is built once in the constructor, readonly, and Filters returns that same instance.
    /// </summary>
    class WPConvertDistributionFilter : CompositeFilter
    {
        readonly List<IDistributionFilter> filters;

        public WPConvertDistributionFilter(Version targetFramework)
        {
            this.filters = new List<IDistributionFilter>();
            this.filters.Add(new WPTargetFrameworkDistributionFilter(targetFramework));
            this.filters.Add(new LatestOnlyAssemblyFilter());
        }

        protected override List<IDistributionFilter> Filters
        {
            get
            {
                return this.filters;
            }
        }
    }
}
