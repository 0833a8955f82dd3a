// Stand-in for the extension framework's distribution filters and fetcher (Telerik.VSX.DistributionListing.DistributionDiscovery).
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.VSX.WizardEngine;

namespace Telerik.VSX.DistributionListing.DistributionDiscovery
{
    /// <summary>Keeps only the newest distribution: one is removed when another has a higher version, or the same one earlier in the list.</summary>
    public class LatestOnlyAssemblyFilter : DistributionFilterBase
    {
        public override bool ShouldRemoveItem(IList<DistributionToken> distributions, int itemIndex)
        {
            var version = distributions[itemIndex].Version;
            return distributions.Where((d, i) => d.Version > version || (d.Version == version && i < itemIndex)).Any();
        }
    }

    /// <summary>Keeps only the distributions of the version the wizard's project references by its main assembly.</summary>
    public abstract class CurrentlyUsedAssemblyFilter : DistributionFilterBase
    {
        private readonly WizardContext context;

        protected CurrentlyUsedAssemblyFilter(WizardContext context)
        {
            this.context = context;
        }

        protected abstract string MainAssemblyName { get; }

        public override bool ShouldRemoveItem(IList<DistributionToken> distributions, int itemIndex)
        {
            var reference = this.context.Project == null ? null : this.context.Project.GetAssemblyReference(this.MainAssemblyName);
            return reference == null || distributions[itemIndex].Version.ToString() != reference.Version;
        }
    }

    public static class FilteredDistributionFetcher
    {
        /// <summary>The searcher's distributions (newest first) that the filter leaves.</summary>
        public static IList<DistributionToken> GetFilteredDistributions(DistributionSearcher searcher, CompositeFilter filter)
        {
            return filter.GetFilteredDistributions(searcher.GetDistributions());
        }
    }
}
