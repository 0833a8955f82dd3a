/*
 * Removes distributions whose target framework, derived from the revision part of their version,
 * does not equal the framework given at construction.
 */
using System;
using System.Collections.Generic;
using Telerik.VSX.DistributionListing.DistributionDiscovery;
using Telerik.VSX.Internal.Helpers;

namespace Telerik.WindowsPhone.VSX.AssemblyDiscovery
{
    class WPTargetFrameworkDistributionFilter : DistributionFilterBase
    {
        Version targetFramework;

        public WPTargetFrameworkDistributionFilter(Version targetFramework)
        {
            this.targetFramework = targetFramework;
        }

        /// <summary>
        /// Only the item at itemIndex is tested. It is removed when the framework converted from
        /// its version's revision differs from targetFramework by Version's value equality.
        /// </summary>
        public override bool ShouldRemoveItem(IList<DistributionToken> distributions, int itemIndex)
        {
            return TargetFrameworkVersionConverter.FromRevision(distributions[itemIndex].Version.Revision) != this.targetFramework;
        }
    }
}
